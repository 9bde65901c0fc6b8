/*
 * Firestore-mapped abstract base that reports NoVolatileDistribution as its level, matching
 * VolatilePrivateData rather than a distinct chat level.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Libs.SerializationLib.Model.Data.Volatile
{
  [FirestoreData]
  public abstract class VolatileVisibleChatData : VolatileSerializedData
  {    
    public override VolatileLevel Level => VolatileLevel.NoVolatileDistribution;
  }
}
