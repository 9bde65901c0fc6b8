/*
 * Firestore-mapped abstract base that reports NoVolatileDistribution as its level, the same level
 * VolatileVisibleChatData reports.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Libs.SerializationLib.Model.Data.Volatile
{
  [FirestoreData]
  public abstract class VolatilePrivateData : VolatileSerializedData
  {
    public override VolatileLevel Level => VolatileLevel.NoVolatileDistribution;
   }
}
