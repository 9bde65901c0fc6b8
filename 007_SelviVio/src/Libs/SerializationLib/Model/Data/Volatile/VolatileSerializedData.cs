using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Libs.SerializationLib.Model.Data.Volatile
{
  /// <summary>
  /// Data that is sent once and not stored; its level says who receives it.
  /// </summary>
  [FirestoreData]
  public abstract class VolatileSerializedData : SerializedData
  {
    public abstract VolatileLevel Level { get; }

    [FirestoreProperty]
    public int SenderUserId { get; set; }
  }
}
