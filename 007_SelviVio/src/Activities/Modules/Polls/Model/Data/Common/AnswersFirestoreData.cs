/*
 * Firestore-mapped holder of int answer values; Answers starts as an empty array rather than null.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Common
{
    [FirestoreData]
    public class AnswersFirestoreData : SerializedData
    {
        [FirestoreProperty] public int[] Answers { get; set; } = new int[0];  
    }
}
