/*
 * Abstract base for condition handlers driven by a trigger; Unity adds a ConditionsContainer and a
 * TriggerHolder to its object.
 */
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Systems.Triggering.Components
{
    [RequireComponent(typeof(ConditionsContainer), typeof(TriggerHolder))]
    public abstract class BaseTriggerHandler : BaseConditionsHandler
    {
        [SerializeField] protected TriggerHolder _triggerHolder;
    }
}
