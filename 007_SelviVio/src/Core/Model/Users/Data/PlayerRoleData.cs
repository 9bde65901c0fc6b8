/*
 * Per-user session record with DataId 2 holding the role bit mask that UsersModel tests through
 * PlayerRoleUtil.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class PlayerRoleData : SessionUserData
	{
		[FirestoreProperty]
		public long Mask { get; set; }
		
		public PlayerRoleData() => DataId = 2;
	}
}
