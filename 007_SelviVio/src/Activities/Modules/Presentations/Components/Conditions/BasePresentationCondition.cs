/*
 * Serves as the base for presentation conditions. It subscribes UpdateStateImpl to
 * PresentationsModule's state event, so each subclass's check runs again on every presentation
 * state change.
 */
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Activities.Modules.Presentations.Components.Conditions
{
    public abstract class BasePresentationCondition: BaseCondition
    {
        protected override void AddHandlersImpl()
        {
            PresentationsModule.OnPresentationStateUpdated += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            PresentationsModule.OnPresentationStateUpdated -= UpdateStateImpl;
        }
    }
}
