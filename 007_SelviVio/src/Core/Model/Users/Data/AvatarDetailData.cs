/*
 * Firestore-mapped record for one avatar detail: the chosen detail item id and its custom colors.
 * AvatarPartData nests a list of these.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Common;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class AvatarDetailData : SerializedData
	{
		[FirestoreProperty]
		public int DetailItemId { get; set; }

		[FirestoreProperty]
		public List<ColorSerializedData> DetailCustomColors { get; set; } = new();
	}
}
