/*
 * Edits presentation settings. It fills the slides URL input from the data and, on send, copies
 * the input back into the data and sends that data to the server as activity data.
 */
using SelviVio.Activities.Modules.Presentations.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;

namespace SelviVio.Activities.Modules.Presentations.Components.Items
{
    public class PresentationSettingsItem : BaseSettingsItem<PresentationSettingsData>
    {
        [SerializeField] private TMP_InputField _inputFieldSlidesUrl;

        protected override void Send(Action onSuccess)
        {
            // The input is written into Data before sending, so the sent settings carry what the
            // field currently shows.
            Data.SlidesUrl = _inputFieldSlidesUrl.text;
            CommunicationSystem.SendServerActivity(
                Data,
                onSuccess,
                null);
        }

        protected override void SetUiFromData()
        {
            _inputFieldSlidesUrl.text = Data.SlidesUrl;
        }
    }
}
