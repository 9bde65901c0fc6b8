/*
 * Volatile room message carrying only a question index as a Firestore field.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class GoQuestionVolatileData : VolatileRoomData
    {
        [FirestoreProperty]
        public int QuestionIndex { get; set; }
    }
}
