/*
 * Firestore-mapped record for one avatar part: its item id, its custom colors and its nested
 * detail records. Both lists start empty, so a new instance can be appended to without a null
 * check.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class AvatarPartData : SerializedData
	{
		[FirestoreProperty]
		public int ItemId { get; set; }

		[FirestoreProperty]
		public List<ColorSerializedData> CustomColors { get; set; } = new();
		
		[FirestoreProperty]
		public List<AvatarDetailData> CustomDetails { get; set; } = new();
	}
}
