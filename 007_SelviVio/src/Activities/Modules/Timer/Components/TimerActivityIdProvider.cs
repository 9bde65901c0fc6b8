/*
 * Binds the generic activity id provider to the timer activity type.
 */
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Modules.Timer.Entities;

namespace SelviVio.Activities.Modules.Timer.Components
{
    public class TimerActivityIdProvider : ActivityIdProvider<TimerActivity>
    {
    }
}
