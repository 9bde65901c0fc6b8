/*
 * Binds the generic activity state condition to the gathering activity type.
 */
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Modules.Gathering.Entities;

namespace SelviVio.Activities.Modules.Gathering.Components
{
  public class GatheringActivityStateCondition : BaseActivityStateCondition<GatheringActivity>
  {
  }
}
