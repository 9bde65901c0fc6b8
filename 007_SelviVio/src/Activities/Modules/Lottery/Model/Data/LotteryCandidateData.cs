/*
 * Firestore-serialized private lottery answer that carries the candidate's display name.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Lottery.Model.Data
{
  [FirestoreData]
  public class LotteryCandidateData : VolatilePrivateData
  {
    [FirestoreProperty]
    public string Name { get; set; }
  }
}
