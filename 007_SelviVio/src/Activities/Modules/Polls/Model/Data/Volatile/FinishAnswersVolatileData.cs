/*
 * Volatile room message bundling several AnswersFirestoreData entries, each holding an int array;
 * the collection starts empty instead of null.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class FinishAnswersVolatileData : VolatileRoomData
    {
        [FirestoreProperty]
        public List<AnswersFirestoreData> AnswersCollection { get; set; } = new List<AnswersFirestoreData>();
    }
}
