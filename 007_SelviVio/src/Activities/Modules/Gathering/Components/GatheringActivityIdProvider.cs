/*
 * Binds the generic activity id provider to the gathering activity type.
 */
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Modules.Gathering.Entities;

namespace SelviVio.Activities.Modules.Gathering.Components
{
  public class GatheringActivityIdProvider : ActivityIdProvider<GatheringActivity>
  {
  }
}
