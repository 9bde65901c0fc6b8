/*
 * Condition that holds while the slots group chosen by _slotsId has available slots. It is
 * re-evaluated whenever the slots model reports an availability change.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Activities.Components.Conditions
{
    public class ActivitiesSlotsCondition : BaseCondition, IWithEnumAttributes
    {
        [ActivitiesSlotsEnum]
        [SerializeField] private int _slotsId;

        protected override void AddHandlersImpl()
        {
            SlotsModel.OnAvailableSlotsChanged += UpdateStateImpl;
        }
            
        protected override void RemoveHandlersImpl()
        {
            SlotsModel.OnAvailableSlotsChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            // Availability is asked from the model on each evaluation; nothing is cached here.
            return SlotsModel.AreSlotsAvailable(_slotsId);
        }
    }
}
