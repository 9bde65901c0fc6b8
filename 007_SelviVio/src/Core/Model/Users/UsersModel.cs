/*
 * Static per-user data store keyed by user id and data id, with one server-scoped and one
 * session-scoped container map and a single event bus for changes. Incoming records go through
 * Handle, which ignores null, stores a record only when the map reports a newer version and then
 * dispatches it. Readers use GetOrInit or GetOrNull, and each read stamps the record with the user
 * id it was fetched under. PrepareCurrent(int, long) sets the current user and must run before the
 * other PrepareCurrent overloads and the Current* properties, which all resolve through
 * CurrentUserId. Role checks test the user's PlayerRoleData mask with PlayerRoleUtil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Users.Configs;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.Utils;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.CoreLib.Patterns.EventBus;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Core.Model.Users
{
	public static class UsersModel
	{
		#region Public Events

		public static IEventBusHandling<UserStoredData> DataEvents => EventBus;
		
		/// <summary>
		/// Starts with an empty handler, so Invoke works even when nothing has subscribed.
		/// </summary>
		public static event Action<int> OnWantInteractWith = _ => {};

		#endregion Public Events


		#region Public Fields

		/// <summary>
		/// Stays 0 until PrepareCurrent runs, so an earlier Current* access reads or creates
		/// records for user 0.
		/// </summary>
		public static int CurrentUserId {get; private set;}

		public static string CurrentUserIdAsString {get; private set;}
		
		#endregion Public Fields


		#region Public Properties

		/// <summary>
		/// Each Current* property looks the record up on every access and creates it if absent;
		/// nothing is cached here.
		/// </summary>
		public static UniversalSessionUserData CurrentUniversalSession => GetUniversalSession(CurrentUserId);
		public static BadgeData CurrentBadge => GetBadge(CurrentUserId);
		public static AvatarUserData CurrentAvatar => GetAvatar(CurrentUserId);
		public static SitData CurrentSitData => GetSit(CurrentUserId);
		public static RoomAreaData CurrentRoomArea => GetRoomAreaData(CurrentUserId);

		#endregion Public Properties
		

		#region Public Methods

		public static void DispatchWantInteractWith(int userId) => OnWantInteractWith.Invoke(userId);

		public static void ResetData()
		{
			DataContainersMapServer.ResetData();
			DataContainersMapSession.ResetData();
		}
		
		#endregion Public Methods


		#region IsSender
		
		public static bool IsSenderCurrentUser(VolatileSerializedData data) => data.SenderUserId == CurrentUserId;
		public static bool IsSenderOtherUser(VolatileSerializedData data) => data.SenderUserId != CurrentUserId;
		
		#endregion

		
		#region Server/Session get/has
		
		/// <summary>
		/// Creates the record if it is absent, then FixIfNeed stamps the user id and, for the
		/// current user, a starting version.
		/// </summary>
		public static TData GetOrInitServer<TData>(int userId, int dataId) where TData : ServerUserData, new()
		{
			TData data = DataContainersMapServer.GetOrInit<TData>(userId, dataId);
			FixIfNeed(data, userId);
			return data;
		}

		/// <summary>
		/// Under the id that the data type sets for itself.
		/// </summary>
		public static TData GetOrInitServer<TData>(int userId) where TData : ServerUserData, new()
			=> GetOrInitServer<TData>(userId, new TData().DataId);

		public static TData GetOrInitSession<TData>(int userId, int dataId) where TData : SessionUserData, new()
		{
			TData data = DataContainersMapSession.GetOrInit<TData>(userId, dataId);
			FixIfNeed(data, userId);
			return data;
		}
		
		/// <summary>
		/// Returns null when nothing is stored and creates nothing; FixIfNeed passes null through
		/// untouched.
		/// </summary>
		public static UserStoredData GetOrNullServer(int userId, int dataId)
		{
			ServerUserData data = DataContainersMapServer.GetOrNull(userId, dataId);
			FixIfNeed(data, userId);
			return data;
		}
		
		public static UserStoredData GetOrNullSession(int userId, int dataId)
		{
			SessionUserData data = DataContainersMapSession.GetOrNull(userId, dataId);
			FixIfNeed(data, userId);
			return data;
		}
		
		public static bool HasServerData(int userId, int dataId) => DataContainersMapServer.HasData(userId, dataId);
		public static bool HasSessionData(int userId, int dataId) => DataContainersMapSession.HasData(userId, dataId);

		#endregion Server/Session get/has


		#region Server/Session data management
		
		public static void Handle(ServerUserData data)
		{
			// The record's own UserId picks the map slot, so the record is stored under whichever
			// user it names.
			if (data != null && DataContainersMapServer.UpdateIfNewerVersion(data.UserId, data))
				EventBus.Dispatching.Dispatch(data);
		}
		
		public static void Handle(SessionUserData data)
		{
			if (data != null && DataContainersMapSession.UpdateIfNewerVersion(data.UserId, data))
				EventBus.Dispatching.Dispatch(data);
		}
		
		#endregion Server/Session data management


		#region Static Fields

		/// <summary>
		/// One bus carries both server and session records, typed by their common base
		/// UserStoredData.
		/// </summary>
		private static readonly EventBus<UserStoredData> EventBus = new();
		private static readonly StoredDataContainersMap<ServerUserData> DataContainersMapServer = new();
		private static readonly StoredDataContainersMap<SessionUserData> DataContainersMapSession = new();

		#endregion Static Fields


		#region Public: Getters
		////////////////////////////////// PUBLIC: GETTERS ////////////////////////////////////
		
		public static UniversalSessionUserData GetUniversalSession(int userId) => GetOrInitSession<UniversalSessionUserData>(userId, DataIds.Universal);

		public static BadgeData GetBadge(int userId) => GetOrInitSession<BadgeData>(userId, DataIds.Badge);

		/// <summary>
		/// Unlike GetBadge, this check does not create a badge record.
		/// </summary>
		public static bool ContainsBadge(int userId) => HasSessionData(userId, DataIds.Badge);

		public static AvatarUserData GetAvatar(int userId) => GetOrInitSession<AvatarUserData>(userId, DataIds.AvatarUser);

		public static SitData GetSit(int userId) => GetOrInitSession<SitData>(userId, DataIds.Sit);

		public static RoomAreaData GetRoomAreaData(int userId) => GetOrInitSession<RoomAreaData>(userId, DataIds.RoomArea);

		/// <summary>
		/// Runs on every read, including reads of records for other users.
		/// </summary>
		private static void FixIfNeed(UserStoredData data, int userId)
		{
			if (data == null) return;
			
			data.UserId = userId;
			// Only the current user's records with Version 0 get a time-based version. The value
			// is whole seconds since Values.BirthDay, e.g. 90.7 seconds gives 90; the modulo keeps
			// the double below int.MaxValue, so the cast cannot overflow.
			if (userId == CurrentUserId && data.Version == 0)
				data.Version = (int)((DateTime.UtcNow - Values.BirthDay).TotalSeconds % int.MaxValue);
		}
		
		//////////////////////////////// ^ PUBLIC: GETTERS ^ ///////////////////////////////////
		#endregion Public: Getters

        public static bool HasCurrentGlobalNetworkRole => HasGlobalNetworkRole(CurrentUserId); 
        /// <summary>
        /// Both current-user shortcuts read the config list through Config on every call.
        /// </summary>
        public static bool HasCurrentGlobalVoiceRole => HasGlobalVoiceRole(CurrentUserId); 
        
		public static PlayerRoleData CurrentPlayerRole => GetPlayerRole(CurrentUserId);
		public static long CurrentPlayerRoleMask => GetPlayerRoleMask(CurrentUserId);

		/// <summary>
		/// Goes through GetPlayerRole, so asking about any user creates an empty PlayerRoleData,
		/// with mask 0, if none exists.
		/// </summary>
		public static long GetPlayerRoleMask(int userId) => GetPlayerRole(userId).Mask;
		
		public static bool HasCurrentPlayerRole(int roleId) => HasPlayerRole(CurrentUserId, roleId);

		/// <summary>
		/// Role id 0 counts as held by every user; see PlayerRoleUtil.
		/// </summary>
		public static bool HasPlayerRole(int userId, int roleId) => PlayerRoleUtil.HasPlayerRole(roleId, GetPlayerRoleMask(userId));

		public static bool HasAnyPlayerRole(int userId, List<int> ids) => PlayerRoleUtil.HasAnyPlayerRole(ids, GetPlayerRoleMask(userId));


		/// <summary>
		/// Returns the first id, in the caller's order, that the mask holds, or null when none
		/// match.
		/// </summary>
		public static int? GetPlayerRoleFrom(int userId, IEnumerable<int> roles)
		{
			long mask = GetPlayerRoleMask(userId);
			// Casting to int? lets FirstOrDefault return null instead of 0, which would be
			// indistinguishable from role 0, a role every mask holds.
			return roles.Where(id => PlayerRoleUtil.HasPlayerRole(id, mask)).Cast<int?>().FirstOrDefault();
		}
		
		/// <summary>
		/// An empty _globalNetworkRoleIds list makes this false, because Exists over no ids is
		/// false.
		/// </summary>
		public static bool HasGlobalNetworkRole(int userId) => HasAnyPlayerRole(userId, Config._globalNetworkRoleIds);


		#region Static Methods

		/// <summary>
		/// Fetched from ConfigModule on every access rather than cached here.
		/// </summary>
		private static PlayerRolesConfig Config => ConfigModule.GetConfig<PlayerRolesConfig>();

		private static PlayerRoleData GetPlayerRole(int userId) => GetOrInitSession<PlayerRoleData>(userId, DataIds.PlayerRole);

		private static bool HasGlobalVoiceRole(int userId) => HasAnyPlayerRole(userId, Config._globalVoiceRoleIds);

		#endregion Static Methods
		
		#region Event Initialization Methods
		
		/// <summary>
		/// Called only once. Do not recall again.
		/// Used after the event data is fully loaded to work.
		/// </summary>
		public static void PrepareCurrent(int userId, long playerRoleMask)
		{
			// CurrentUserId must be set before CurrentPlayerRole is touched, because that property
			// resolves its record through CurrentUserId; in the other order the mask would land on
			// user 0's record.
			CurrentUserId = userId;
			CurrentUserIdAsString = userId.ToString();
			
			CurrentPlayerRole.UserId = userId;
			CurrentPlayerRole.Mask = playerRoleMask;
		}
		
		/// <summary>
		/// Called only once. Do not recall again.
		/// Used after the event data is fully loaded to work.
		/// </summary>
		public static void PrepareCurrent(AvatarCustomizationData data)
		{
			// Relies on PrepareCurrent(int, long) having run already; otherwise the avatar is
			// written under user 0.
			CurrentAvatar.UserId = CurrentUserId;
			CurrentAvatar.Data.ConvertFrom(data);
		}
		
		/// <summary>
		/// Called only once. Do not recall again.
		/// Used after the event data is fully loaded to work.
		/// </summary>
		public static void PrepareCurrent(
			string name,
			string position,
			string company,
			string photoUrl)
		{
			// Each CurrentBadge access fetches the same record for CurrentUserId, so all four
			// setters write into one BadgeData.
			CurrentBadge.UserId = CurrentUserId;
			CurrentBadge.Name = name;
			CurrentBadge.Position = position;
			CurrentBadge.Company = company;
			CurrentBadge.PhotoUrl = photoUrl;
		}
		
		/// <summary>
		/// Writes only the category slots of the current badge, leaving the name, position, company
		/// and photo values in place.
		/// </summary>
		public static void PrepareCurrent(
			int companyCategory,
			string specialCategory)
		{
			CurrentBadge.CompanyCategory = companyCategory;
			CurrentBadge.SpecialCategory = specialCategory;
		}

		#endregion Event Initialization Methods
		
		#region VoiceChat
		
		public static VoiceChatData CurrentVoiceChatData => GetVoiceChatData(CurrentUserId);

		/// <summary>
		/// Both checks create an empty VoiceChatData for the user if none exists, and an empty
		/// record reads as not in a voice chat.
		/// </summary>
		public static bool IsNotInVoiceChat(int userId) => GetVoiceChatData(userId).IsNotInVoiceChat; 
		public static bool IsInVoiceChat(int userId) => GetVoiceChatData(userId).IsInVoiceChat;

		public static VoiceChatData GetVoiceChatData(int userId) => GetOrInitSession<VoiceChatData>(userId, DataIds.VoiceChat);

		#endregion VoiceChat
	}
}
