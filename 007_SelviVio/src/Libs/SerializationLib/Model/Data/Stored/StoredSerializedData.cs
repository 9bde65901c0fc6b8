using Firebase.Firestore;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored
{
  /// <summary>
  /// Data kept under a DataId; a higher Version replaces a lower one.
  /// </summary>
  [FirestoreData]
  public abstract class StoredSerializedData : SerializedData
  {
    [FirestoreProperty]
    public int DataId { get; set; }

    [FirestoreProperty]
    public int Version { get; set; }
  }
}
