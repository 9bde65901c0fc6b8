/*
 * Firestore-mapped abstract base whose only addition is fixing the volatile level to NearbyRooms
 * for every subclass.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Libs.SerializationLib.Model.Data.Volatile
{
  [FirestoreData]
  public abstract class VolatileNearbyRoomsData : VolatileSerializedData
  {
    public override VolatileLevel Level  => VolatileLevel.NearbyRooms;
  }
}
