/*
 * Derives start times and start ids for activities from the shared ActivitiesData, and finds a
 * registered activity of a given entity type that is in a given state.
 */
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Model.Utils
{
    public static class ActivitiesUtil
    {
        private static ActivitiesData Activities => SharedModel.GetOrInitServer<ActivitiesData>(DataIds.Activities);

        public static long GetActivityStartId(int activityId)
        {
            // The start time is truncated to a whole number and scaled by 32767, so id 4 started
            // at 1000.7 gives 32767004; an activity missing from the list yields just its id.
            return activityId + 32767 * (long)GetStartServerTime(activityId);
        }
        public static float GetTimeFromStart(int activityId)
        {
            return ServerService.GetDeltaFromServerTime(GetStartServerTime(activityId));
        }
        public static int? FindActivityId<T>(ActivityState state) where T : class, IActivityEntity, new()
        {
            // Ids come in the order ActivityEntitiesModel keeps for type T; the first id in the
            // requested state wins, and the result is null if none matches.
            foreach (var activityId in ActivityEntitiesModel.GetActivitiesIds<T>())
            {
                if (ActivitiesStatesModel.GetActivityState(activityId) == state)
                {
                    return activityId;
                }
            }
            return null;
        }

        private static double GetStartServerTime(int activityId)
        {
            return Activities.FindNonSleepingActivity(activityId)?.StartServerTime ?? 0;
        }
    }
}
