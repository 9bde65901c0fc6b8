/*
 * When its conditions are respected, shows a message popup built from two localization ids: one
 * for the content and one for the button.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Entities.Triggered
{
    public class MessageEntity : BaseConditionsHandler
    {
        [SerializeField] private string _contentLocalizationId;
        [SerializeField] private string _buttonLocalizationId;

        protected override void HandleConditionsRespected()
        {
            Message.Show(_contentLocalizationId, _buttonLocalizationId);
        }
    }
}
