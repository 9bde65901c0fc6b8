/*
 * A condition that holds while NavigationModule's tracked location id is in the configured
 * LocationsGroup. Its state is checked again each time the tracked location changes, through the
 * handler registered in AddHandlersImpl and removed in RemoveHandlersImpl.
 */
using SelviVio.Core.Modules.Navigation.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Interfaces;


namespace SelviVio.Core.Modules.Navigation.Components
{
    public class TrackedLocationsGroupCondition : BaseCondition, IWithEnumAttributes
    {
        [SerializeField]
        LocationsGroup _locationsGroup = new LocationsGroup();
        
        protected override void AddHandlersImpl()
        {
            NavigationModule.OnTrackedLocationChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            NavigationModule.OnTrackedLocationChanged -= UpdateStateImpl;
        }
        
        protected override bool IsConditionRespected() =>
            _locationsGroup.Contains(NavigationModule.TrackedLocationId);
    }
}
