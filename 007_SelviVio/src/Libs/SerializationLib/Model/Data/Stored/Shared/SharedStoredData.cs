using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared
{
  /// <summary>
  /// Data shared by the whole event.
  /// </summary>
  [FirestoreData]
  public abstract class SharedStoredData : StoredSerializedData
  {
  }

  /// <summary>
  /// Shared data kept on the server between sessions.
  /// </summary>
  [FirestoreData]
  public abstract class ServerSharedData : SharedStoredData
  {
  }

  /// <summary>
  /// Shared data that lives only while the session runs.
  /// </summary>
  [FirestoreData]
  public abstract class SessionSharedData : SharedStoredData
  {
  }

  [FirestoreData]
  public class UniversalServerSharedData : ServerSharedData
  {
    [FirestoreProperty]
    public UniversalSerializedData Data { get; set; } = new UniversalSerializedData();
  }
}
