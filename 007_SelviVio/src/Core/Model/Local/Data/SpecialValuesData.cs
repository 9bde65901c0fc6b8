/*
 * Locally stored record of the last content version string, empty by default, and the last user
 * id, 0 by default.
 */
#region

using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Core.Model.Local.Data
{
    [FirestoreData]
    public class SpecialValuesData : LocalSerializedData
    {
        [FirestoreProperty("AA")] public string LastContentVersion { get; set; } = string.Empty;
        [FirestoreProperty("AB")] public int LastUserId { get; set; }
    }
}
