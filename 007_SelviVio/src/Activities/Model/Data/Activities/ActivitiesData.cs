/*
 * Firestore-mapped shared server data that lists activities which are not sleeping, each with its
 * start time; ActivitiesUtil reads it to find when an activity started.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Activities.Model.Data.Activities
{
    [FirestoreData]
    public class ActivitiesData : ServerSharedData
    {
        [FirestoreProperty]
        public List<ActivityData> NonSleepingActivities { get; set; } = new ();

        public ActivitiesData()
        {
            DataId = 5;
        }

        /// <summary>
        /// Returns the first entry with this id, or null, which ActivitiesUtil turns into a start
        /// time of 0.
        /// </summary>
        public ActivityData FindNonSleepingActivity(int activityId)
        {
            foreach (ActivityData activity in NonSleepingActivities)
            {
                if (activity.ActivityId == activityId)
                {
                    return activity;
                }
            }
            return null;
        }
    }
}
