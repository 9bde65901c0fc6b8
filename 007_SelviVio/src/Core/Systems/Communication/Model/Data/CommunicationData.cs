/*
 * Defines the Firestore-serializable payloads that the communication system exchanges: badge,
 * location and search requests and responses, voice chat events, user pings, duplicate-user checks
 * and player role commands. Types that carry stored user data hand it out through GetUserStored.
 * Types implementing IVolatileNeedSetBadgeData receive a badge through SetBadgeData. Several types
 * expose a shared static Instance, so reusable messages need not be allocated each time.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Core.Systems.Communication.Model.Enumerations;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Libs.SerializationLib.Model.Interfaces;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using System.Collections.Generic;

namespace SelviVio.Core.Systems.Communication.Model.Data {
	/// <summary>
	/// Pairs a RequestPermanentlyKind with the action to run for it; unlike the other types here it
	/// has no Firestore attributes.
	/// </summary>
	public class RequestPermanentlyData
	{
		public RequestPermanentlyKind Kind { get; set; }

		public System.Action RequestAction { get; set; }
	}

	[FirestoreData]
	public abstract class WithBadgePrivateData : VolatilePrivateData, IVolatileNeedSetBadgeData, IVolatileWithUserStoredData
	{
		[FirestoreProperty]
		public BadgeData BadgeData { get; set; }

		#region IVolatileWithUserStoredData

		/// <summary>
		/// Returns a one-element array even when BadgeData is null, so callers can get a null
		/// entry; it is virtual so that subclasses such as SearchResponseData can add more parts.
		/// </summary>
		public virtual IEnumerable<UserStoredData> GetUserStored() => new[] { BadgeData };

		#endregion

		#region IVolatileNeedSetBadgeData

		/// <summary>
		/// The as cast leaves BadgeData null when data is some other UserStoredData type, instead
		/// of throwing.
		/// </summary>
		void IVolatileNeedSetBadgeData.SetBadgeData(UserStoredData data) => BadgeData = data as BadgeData;

		#endregion
	}

	[FirestoreData]
	public class ExitGameData : VolatileNearbyRoomsData
	{
		/// <summary>
		/// A single shared object, so any change to its inherited properties is seen by every
		/// holder of Instance.
		/// </summary>
		public static readonly ExitGameData Instance = new();
	}

	[FirestoreData]
	public class BadgeRequestData : VolatilePrivateData
	{
		public static readonly BadgeRequestData Instance = new();
	}

	[FirestoreData]
	public class BadgeResponseData : WithBadgePrivateData
	{
		public static readonly BadgeResponseData Instance = new();
	}

	[FirestoreData]
	public class LocationRequestData : VolatilePrivateData
	{
		public static readonly LocationRequestData Instance = new();
	}

	[FirestoreData]
	public class LocationResponseData : VolatilePrivateData
	{
		/// <summary>
		/// Unlike the field-less shared instances, this one has settable fields, so CurrentRoomId
		/// and CurrentAreaIndex written on Instance are visible to every user of it.
		/// </summary>
		public static readonly LocationResponseData Instance = new();

		[FirestoreProperty]
		public int CurrentRoomId { get; set; }

		[FirestoreProperty]
		public int CurrentAreaIndex { get; set; }
	}

	[FirestoreData]
	public class PlayerRoleResponseData : VolatilePrivateData, IVolatileWithUserStoredData
	{
		public static readonly PlayerRoleResponseData Instance = new();

		[FirestoreProperty]
		public PlayerRoleData PlayerRoleData { get; set; }

		#region IVolatileWithUserStoredData

		public IEnumerable<UserStoredData> GetUserStored() => new UserStoredData[] { PlayerRoleData };

		#endregion
	}

	[FirestoreData]
	public class SearchRequestData : VolatileSharedData
	{
		[FirestoreProperty]
		public string SearchText { get; set; }

		[FirestoreProperty]
		public int SearchRoleId { get; set; }
	}

	[FirestoreData]
	public class SearchResponseData : WithBadgePrivateData
	{
		[FirestoreProperty]
		public PlayerRoleData PlayerRoleData { get; set; }

		[FirestoreProperty]
		public string SearchText { get; set; }

		[FirestoreProperty]
		public int SearchRoleId { get; set; }

		/// <summary>
		/// Extends the base list with PlayerRoleData after BadgeData; either entry may be null.
		/// </summary>
		public override IEnumerable<UserStoredData> GetUserStored() => new UserStoredData[] { BadgeData, PlayerRoleData };
	}

	[FirestoreData]
	public class VoiceChatEventData : WithBadgePrivateData
	{
		[FirestoreProperty]
		public string RoomName { get; set; } = string.Empty;

		[FirestoreProperty]
		public int EventKindValue { get; set; }

		/// <summary>
		/// A view over EventKindValue with no Firestore attribute, so only the int is stored; the
		/// casts do not check the range, so any stored number converts back, even one with no named
		/// member.
		/// </summary>
		public VoiceChatEventKind EventKind
		{
			get => (VoiceChatEventKind)EventKindValue;
			set => EventKindValue = (int)value;
		}
	}

	[FirestoreData]
	public class DuplicateUsersData : VolatilePrivateData
	{
		public static readonly DuplicateUsersData Instance = new();

		[FirestoreProperty]
		public int RandomValue { get; set; }

		[FirestoreProperty]
		public double ServerTime { get; set; }
	}

	[FirestoreData]
	public class UserPingData : VolatileNearbyRoomsData, IVolatileNeedSetBadgeData, IVolatileWithUserStoredData
	{
		[FirestoreProperty]
		public UniversalSessionUserData UniversalSession { get; set; }

		[FirestoreProperty]
		public BadgeData Badge { get; set; }

		[FirestoreProperty]
		public PlayerRoleData PlayerRole { get; set; }

		[FirestoreProperty]
		public AvatarUserData Avatar { get; set; }

		[FirestoreProperty]
		public SitData Sit { get; set; }

		[FirestoreProperty]
		public RoomAreaData RoomArea { get; set; }

		[FirestoreProperty]
		public VoiceChatData VoiceChat { get; set; }

		/// <summary>
		/// Returns all seven parts in a fixed order, null ones included, and only through the
		/// interface.
		/// </summary>
		IEnumerable<UserStoredData> IVolatileWithUserStoredData.GetUserStored()
		{
			return new UserStoredData[]
			{
				UniversalSession,
				Badge,
				PlayerRole,
				Avatar,
				Sit,
				RoomArea,
				VoiceChat
			};
		}

		/// <summary>
		/// Writes to Badge because this type does not derive from WithBadgePrivateData; a
		/// non-BadgeData argument sets Badge to null.
		/// </summary>
		void IVolatileNeedSetBadgeData.SetBadgeData(UserStoredData data) => Badge = data as BadgeData;
	}

	[FirestoreData]
	public class PlayerRoleCommandData : VolatilePrivateData
	{
		[FirestoreProperty]
		public int UserId { get; set; }

		[FirestoreProperty]
		public long PlayerRolesMask { get; set; }
	}
}
