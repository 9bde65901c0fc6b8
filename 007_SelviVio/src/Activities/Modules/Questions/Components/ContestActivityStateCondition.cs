/*
 * Activity state condition specialised for ContestActivity, with no extra behaviour.
 */
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Questions.Entities;

namespace SelviVio.Activities.Modules.Questions.Components
{
  public class ContestActivityStateCondition : BaseActivityStateCondition<ContestActivity>
  {
  }
}
