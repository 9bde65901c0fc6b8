/*
 * Holds while PresentationsModule reports a presentation that allows asking, and is checked again
 * on each presentation state update.
 */
namespace SelviVio.Activities.Modules.Presentations.Components.Conditions
{
    public class PresentationCanAskCondition: BasePresentationCondition
    {
        protected override bool IsConditionRespected()
        {
            return PresentationsModule.HasCanAskPresentation();
        }
    }
}
