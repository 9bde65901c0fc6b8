/*
 * Per-user session record with DataId 4 saying whether a user is seated, and with which pose.
 * SitPose has no initializer, so it is null on a new instance.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class SitData : SessionUserData
	{
		[FirestoreProperty]
		public bool IsSit { get; set; }
		
		[FirestoreProperty]
		public PoseSerializedData SitPose { get; set; }
		
		public SitData() => DataId = 4;	
	}
}
