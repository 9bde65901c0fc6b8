/*
 * Timer activity module that adds nothing beyond the base slot registration.
 */
namespace SelviVio.Activities.Modules.Timer
{
    public class TimerModule : BaseActivitiesModule<TimerModule>
    {
    }
}
