/*
 * Condition that holds when a trigger's last state equals the configured state. While its handlers
 * are added, UpdateStateImpl is registered as a state handler for the holder's trigger.
 * TriggeringSystem calls it each time that trigger enters or leaves.
 */
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Systems.Triggering.Components
{
    public class TriggerCondition : BaseCondition
    {
        [SerializeField] private TriggerHolder _holder;
        [SerializeField] private bool _state = true;

        private TriggerData TriggerData => _holder._data;

        protected override void AddHandlersImpl()
        {
            TriggeringSystem.AddStateHandler(TriggerData, UpdateStateImpl);
        }

        protected override void RemoveHandlersImpl()
        {
            TriggeringSystem.RemoveStateHandler(TriggerData, UpdateStateImpl);
        }

        protected override bool IsConditionRespected()
        {
            // With _state at its default true, the condition holds while the trigger is active;
            // set it false to require the trigger to be inactive.
            return TriggerData.LastState == _state;
        }
    }
}
