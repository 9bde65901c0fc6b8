/*
 * Empty flipchart module type built on the generic activities module base.
 */
namespace SelviVio.Activities.Modules.Flipchart
{
  public class FlipchartModule : BaseActivitiesModule<FlipchartModule>
  {
  }
}
