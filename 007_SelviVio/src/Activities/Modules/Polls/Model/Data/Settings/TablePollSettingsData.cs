/*
 * Table poll Firestore settings, adding NumInTable with a default of 7.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class TablePollSettingsData : BaseDiagramTableSettingsData
    {
        [FirestoreProperty]
        public int NumInTable { get; set; } = 7;
    }
}
