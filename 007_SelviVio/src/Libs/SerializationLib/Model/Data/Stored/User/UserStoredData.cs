using Firebase.Firestore;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored.User
{
  [FirestoreData]
  public abstract class UserStoredData : StoredSerializedData
  {
    [FirestoreProperty]
    public int UserId { get; set; }
  }

  /// <summary>
  /// User data kept on the server between sessions.
  /// </summary>
  [FirestoreData]
  public abstract class ServerUserData : UserStoredData
  {
  }

  /// <summary>
  /// User data that lives only while the user is in the session.
  /// </summary>
  [FirestoreData]
  public abstract class SessionUserData : UserStoredData
  {
  }
}
