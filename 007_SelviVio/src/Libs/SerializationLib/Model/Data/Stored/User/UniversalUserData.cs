/*
 * Concrete user data made of one UniversalSerializedData slot set. One class is kept on the server
 * and the other only for the session.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Libs.SerializationLib.Model.Data.Stored.User
{
  [FirestoreData]
  public class UniversalServerUserData : ServerUserData
  {
    [FirestoreProperty]
    public UniversalSerializedData Data { get; set; } = new UniversalSerializedData();
  }

  [FirestoreData]
  public class UniversalSessionUserData : SessionUserData
  {
    [FirestoreProperty]
    public UniversalSerializedData Data { get; set; } = new UniversalSerializedData();
  }
}
