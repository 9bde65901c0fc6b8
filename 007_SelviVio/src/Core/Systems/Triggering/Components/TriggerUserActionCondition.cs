/*
 * Reports true only while the trigger's state is on, its last activation was a user action, and
 * _minDelay seconds have passed since LastTime. The inherited UpdateStateImpl is hooked into the
 * trigger's process callbacks.
 */
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;

namespace SelviVio.Core.Systems.Triggering.Components
{
    public class TriggerUserActionCondition : BaseCondition
    {
        [SerializeField] private TriggerHolder _holder = null;

        [SerializeField] private float _minDelay = 0.1f;

        private TriggerData TriggerData => _holder._data;

        protected override void AddHandlersImpl()
        {
            TriggeringSystem.AddProcessHandler(TriggerData, UpdateStateImpl);
        }

        protected override void RemoveHandlersImpl()
        {
            TriggeringSystem.RemoveProcessHandler(TriggerData, UpdateStateImpl);
        }

        protected override bool IsConditionRespected()
        {
            // Example: LastTime 2.0 and _minDelay 0.1 keep this false until Time.time reaches 2.1.
            return TriggerData.LastState && TriggerData.LastIsUserAction && Time.time >= TriggerData.LastTime + _minDelay;
        }
    }
}
