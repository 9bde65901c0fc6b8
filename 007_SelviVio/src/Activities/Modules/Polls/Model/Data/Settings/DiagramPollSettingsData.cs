/*
 * Firestore settings holding the single diagram question and its answers, both defaulting to empty
 * rather than null.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class DiagramPollSettingsData : BaseDiagramTableSettingsData
    {
        [FirestoreProperty]
        public string Question { get; set; } = string.Empty;
        
        [FirestoreProperty]
        public string[] Answers { get; set; } = new string[0];
    }
}
