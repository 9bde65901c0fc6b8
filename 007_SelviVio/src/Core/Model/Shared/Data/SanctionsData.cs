/*
 * Firestore-mapped, server-wide list of sanctioned user ids with DataId 6, checked by
 * SharedModel.IsUnderSanctions.
 */
using System;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Core.Model.Shared.Data
{
	[FirestoreData]
	public class SanctionsData : ServerSharedData
	{
		[FirestoreProperty]
		public bool ToShowMessage { get; set; } = true;

		/// <summary>
		/// Starts as an empty array, so a new instance answers Contains with false.
		/// </summary>
		[FirestoreProperty]
		public int[] UserIds { get; set; } = Array.Empty<int>();
		
		public SanctionsData() => DataId = 6;
	}
}
