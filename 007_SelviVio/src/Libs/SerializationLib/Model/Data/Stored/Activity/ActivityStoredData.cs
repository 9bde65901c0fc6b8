using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity
{
  [FirestoreData]
  public abstract class ActivityStoredData : StoredSerializedData
  {
    [FirestoreProperty]
    public int ActivityId { get; set; }
  }

  /// <summary>
  /// Activity data kept on the server between sessions.
  /// </summary>
  [FirestoreData]
  public abstract class ServerActivityData : ActivityStoredData
  {
  }

  /// <summary>
  /// Activity data that lives only while the session runs.
  /// </summary>
  [FirestoreData]
  public abstract class SessionActivityData : ActivityStoredData
  {
  }

  [FirestoreData]
  public class UniversalServerActivityData : ServerActivityData
  {
    [FirestoreProperty]
    public UniversalSerializedData Data { get; set; } = new UniversalSerializedData();
  }
}
