/*
 * Locally stored avatar record holding one AvatarSerializedData under Firestore field name AA,
 * non-null by default.
 */
#region

using Firebase.Firestore;
using SelviVio.Core.Model.Common.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Local;

#endregion

namespace SelviVio.Core.Model.Local.Data
{
    [FirestoreData]
    public class AvatarLocalData : LocalSerializedData
    {
        [FirestoreProperty("AA")] public AvatarSerializedData Data { get; set; } = new AvatarSerializedData();
    }
}
