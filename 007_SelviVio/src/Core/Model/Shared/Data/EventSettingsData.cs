/*
 * Firestore-mapped, server-wide event settings with DataId 1, read through
 * SharedModel.EventSettings. The property initializers supply the values a new instance carries
 * until stored data replaces them.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.Core.Model.Shared.Data
{
	[FirestoreData]
	public class EventSettingsData : ServerSharedData
	{
		[FirestoreProperty]
		public int EventVersion { get; set; }
		
		[FirestoreProperty]
		public bool UseNearbyRooms { get; set; } = true;
		
		[FirestoreProperty]
		public float UserPingDataInterval { get; set; } = 20;
		
		[FirestoreProperty]
		public float MaxPhotonObserverInterval { get; set; } = 3;

		[FirestoreProperty]
		public float KeepConnectionInterval { get; set; } = 2;

		[FirestoreProperty]
		public float DelayBeforeSwitchRoomAndChannels { get; set; } = 1;

		[FirestoreProperty]
		public float RequestServerDataInterval { get; set; } = 20;
		
		/// <summary>
		/// The int.MaxValue default sets no practical player limit unless stored settings lower it.
		/// </summary>
		[FirestoreProperty]
		public int MaxPlayers { get; set; } = int.MaxValue;

		[FirestoreProperty]
		public int MinSearchLength { get; set; } = 1;
		
		/// <summary>
		/// The parameterless GetOrInitServer overload in SharedModel builds a throwaway instance to
		/// read this id.
		/// </summary>
		public EventSettingsData() => DataId = 1;
	}
}
