/*
 * Activity id provider specialised for ContestActivity.
 */
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Modules.Questions.Entities;

namespace SelviVio.Activities.Modules.Questions.Components
{
  public class ContestActivityIdProvider : ActivityIdProvider<ContestActivity>
  {
  }
}
