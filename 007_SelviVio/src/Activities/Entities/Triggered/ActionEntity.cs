/*
 * Raises OnTrigger when the base class reports its conditions respected; the empty initial handler
 * lets it fire with no subscribers.
 */
using System;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Entities.Triggered
{
    public class ActionEntity : BaseConditionsHandler
    {
        public event Action OnTrigger = () => { };

        protected override void HandleConditionsRespected()
        {
            OnTrigger();
        }
    }
}
