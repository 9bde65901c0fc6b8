/*
 * Volatile room message with a question index and an array of toggle states; ToggleValues has no
 * initializer and is null until assigned.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class TogglesVolatileData : VolatileRoomData
    {
        [FirestoreProperty]
        public int QuestionIndex { get; set; }
        
        [FirestoreProperty]
        public bool[] ToggleValues { get; set; }
    }
}
