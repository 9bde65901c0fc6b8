/*
 * Firestore-mapped entry that pairs an activity id with the server time it started, as stored in
 * ActivitiesData.NonSleepingActivities.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;

namespace SelviVio.Activities.Model.Data.Activities
{
    [FirestoreData]
    public class ActivityData : SerializedData
    {
        [FirestoreProperty]
        public int ActivityId { get; set; }
        [FirestoreProperty]
        public double StartServerTime { get; set; }
    }
}
