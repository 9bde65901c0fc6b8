/*
 * Holds one TriggerData and registers it with TriggeringSystem while enabled, unregistering it
 * when disabled.
 */
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Core.Systems.Triggering.Model.DataHolders
{
    public class TriggerHolder : DataHolder<TriggerData>
    {
        private void OnEnable()
        {
            TriggeringSystem.RegisterTrigger(_data);
        }

        private void OnDisable()
        {
            TriggeringSystem.UnregisterTrigger(_data);
        }
    }
}
