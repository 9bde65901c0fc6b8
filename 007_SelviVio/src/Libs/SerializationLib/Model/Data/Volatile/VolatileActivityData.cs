/*
 * Firestore-mapped abstract base for Activity-level volatile data that also stores an ActivityId
 * property.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Libs.SerializationLib.Model.Data.Volatile
{
  [FirestoreData]
  public abstract class VolatileActivityData : VolatileSerializedData
  {
    public override VolatileLevel Level  => VolatileLevel.Activity;

    [FirestoreProperty]
    public int ActivityId { get; set; }
  }
}
