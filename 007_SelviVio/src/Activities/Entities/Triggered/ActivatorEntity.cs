/*
 * Switches a set of game objects when its conditions change state. Respected conditions apply
 * _toActivate through the ActionGameObjectsActivator, optionally behind a confirmation popup;
 * unrespected ones apply the opposite when _useReversingAlso is set.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using UnityEngine;
using PrinoNo.CoreLib.Components.Activators;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Entities.Triggered
{
    public class ActivatorEntity : BaseConditionsHandler
    {
        [SerializeField] private ActionGameObjectsActivator _gameObjectsActivator;
        [SerializeField] private string _localizationId = string.Empty;
        [SerializeField] private bool _toActivate = true;
        [SerializeField] private bool _useReversingAlso = true;

        protected override void HandleState()
        {
            if (_conditions.AreRespected)
            {
                // An empty id skips the popup; otherwise PerformAction is handed to Confirm.Show
                // as its callback instead of being run here.
                if (string.IsNullOrEmpty(_localizationId))
                {
                    PerformAction();
                }
                else
                {
                    Confirm.Show(_localizationId, PerformAction);
                }
            }
            else if (_useReversingAlso)
            {
                // With _toActivate true, failing conditions deactivate the same objects, undoing
                // the earlier switch.
                PerformReversing();
            }
        }

        private void PerformAction()
        {
            _gameObjectsActivator.PerformActivateDeactivate(_toActivate);
        }
        private void PerformReversing()
        {
            _gameObjectsActivator.PerformActivateDeactivate(!_toActivate);
        }
    }
}
