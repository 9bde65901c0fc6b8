/*
 * Holds while NavigationModule.TrackedLocationId equals _locationId, re-evaluating on each
 * OnTrackedLocationChanged. When the character is in no tracked zone the module reports 0, so a
 * condition set to 0 holds then.
 */
namespace SelviVio.Core.Modules.Navigation.Components {
    using PrinoNo.CoreLib.Components.Conditions;
    using Model.EnumAttributes;
    using PrinoNo.EnumLib.Model.Interfaces;
    using UnityEngine;

    public class TrackedLocationCondition : BaseCondition, IWithEnumAttributes {
        [LocationEnum] [SerializeField]
        private int _locationId;

        protected override void AddHandlersImpl() {
            NavigationModule.OnTrackedLocationChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl() {
            NavigationModule.OnTrackedLocationChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected() {
            return NavigationModule.TrackedLocationId == _locationId;
        }
    }
}
