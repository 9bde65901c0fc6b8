/*
 * Firestore settings shared by diagram and table polls: an int question time limit, later widened
 * to float, and whether several answers may be selected.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public abstract class BaseDiagramTableSettingsData : BasePollSettingsData
    {
        [FirestoreProperty]
        public int QuestionTimeLimit { get; set; }
        
        [FirestoreProperty]
        public bool CanSelectMany { get; set; }
    }
}
