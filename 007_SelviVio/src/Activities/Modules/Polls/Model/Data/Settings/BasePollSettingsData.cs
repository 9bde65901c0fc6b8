/*
 * Base for poll settings, adding a Firestore-mapped int DelayBefore to the common activity
 * settings.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public abstract class BasePollSettingsData : BaseSettingsData
    {
        [FirestoreProperty]
        public int DelayBefore { get; set; } 
    }
}
