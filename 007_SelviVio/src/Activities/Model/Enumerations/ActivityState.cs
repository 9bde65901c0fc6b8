/*
 * Possible activity states, listed from Sleeping to Running.
 */
namespace SelviVio.Activities.Model.Enumerations
{
    public enum ActivityState { Sleeping, Waking, PreparingToRun, Running }
}
