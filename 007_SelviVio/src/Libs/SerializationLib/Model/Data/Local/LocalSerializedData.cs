using System.Text;
using Firebase.Firestore;

namespace SelviVio.Libs.SerializationLib.Model.Data.Local
{
  /// <summary>
  /// Data kept on this device under Key; its bytes hold the values by their stored names.
  /// </summary>
  [FirestoreData]
  public abstract class LocalSerializedData : SerializedData
  {
    public string Key { get; set; }

    public byte[] SerializeBytes()
    {
      return Encoding.UTF8.GetBytes(ToJson(this));
    }

    /// <summary>
    /// Values missing from the bytes keep what the object holds.
    /// </summary>
    public void DeserializeBytes(byte[] bytes)
    {
      FillFromJson(this, Encoding.UTF8.GetString(bytes));
    }
  }

  /// <summary>
  /// Maps each local data id to the key it is kept under on the device.
  /// </summary>
  public class LocalKeysData
  {
    private const string KeyFormat = "selviVioLocal{0}";

    public string GetKey(int dataId)
    {
      return string.Format(KeyFormat, dataId);
    }
  }
}
