/*
 * Binds the generic activity state condition to the timer activity type, adding nothing.
 */
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Modules.Timer.Entities;

namespace SelviVio.Activities.Modules.Timer.Components
{
    public class TimerActivityStateCondition : BaseActivityStateCondition<TimerActivity>
    {
    }
}
