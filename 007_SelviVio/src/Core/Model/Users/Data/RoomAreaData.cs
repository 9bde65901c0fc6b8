/*
 * Per-user session record with DataId 5 placing a user in a room id and an area index within that
 * room.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class RoomAreaData : SessionUserData
	{
		[FirestoreProperty]
		public int RoomId { get; set; }
		
		[FirestoreProperty]
		public int AreaIndex { get; set; }
		
		public RoomAreaData() => DataId = 5;
	}
}
