/*
 * Firestore-serialized shared broadcast that asks for candidates; each eligible player answers
 * with a chance of one in RandomRange.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Lottery.Model.Data
{
  [FirestoreData]
  public class RequestCandidatesData : VolatileSharedData
  {
    [FirestoreProperty]
    public int RandomRange { get; set; }
  }
}
