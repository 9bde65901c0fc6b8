/*
 * Per-user session record with DataId 3, wrapping the AvatarSerializedData that
 * UsersModel.PrepareCurrent fills from wardrobe customization data.
 */
using Firebase.Firestore;
using SelviVio.Core.Model.Common.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class AvatarUserData : SessionUserData
	{
		[FirestoreProperty]
		public AvatarSerializedData Data { get; set; } = new();
		
		public AvatarUserData() => DataId = 3;
	}
}
