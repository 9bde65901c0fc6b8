/*
 * Empty gathering module type built on the generic activities module base.
 */
namespace SelviVio.Activities.Modules.Gathering
{
  public class GatheringModule : BaseActivitiesModule<GatheringModule>
  {
  }
}
