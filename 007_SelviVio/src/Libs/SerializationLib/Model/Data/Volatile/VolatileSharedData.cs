/*
 * Firestore-mapped abstract base whose only addition is fixing the volatile level to Shared for
 * subclasses.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Libs.SerializationLib.Model.Data.Volatile
{
  [FirestoreData]
  public abstract class VolatileSharedData : VolatileSerializedData
  {
    public override VolatileLevel Level  => VolatileLevel.Shared;
  }
}
