/*
 * Static registry of data that belongs to the whole event rather than to one user, held in a
 * server-scoped and a session-scoped container keyed by data id, alongside the running event's
 * start data. Incoming records go through Handle, which stores a record only when its container
 * reports a newer version and only then dispatches it on a single event bus that subscribers reach
 * through DataEvents. Readers use GetOrInit, so a record that is missing yields an instance rather
 * than null. PrepareEventWith must run before EventId is read.
 */
using System.Linq;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using PrinoNo.CoreLib.Patterns.EventBus;
using SelviVio.Core.Constants;

namespace SelviVio.Core.Model.Shared
{
	public static class SharedModel
	{
		#region Public Static Properties
		
		/// <summary>
		/// The record is looked up on each access and created if absent, so the settings are never
		/// null.
		/// </summary>
		public static EventSettingsData EventSettings => GetOrInitServer<EventSettingsData>(DataIds.EventSettings);

		public static StartEventData StartEventData { get; private set; }
		
		/// <summary>
		/// Until PrepareEventWith runs, StartEventData is null and this throws a
		/// NullReferenceException.
		/// </summary>
		public static int EventId => StartEventData._eventId;

		#endregion Public Static Properties


		#region Public Static Events

		/// <summary>
		/// Typed as the handling interface, so outside code gets the bus's handling side;
		/// dispatching happens in Handle.
		/// </summary>
		public static IEventBusHandling<SharedStoredData> DataEvents => EventBus;

		#endregion Public Static Events
		
		#region Public Static Methods

		/// <summary>
		/// Called only once. Do not recall again.
		/// </summary>
		public static void PrepareEventWith(StartEventData data) => StartEventData = data;

		/// <summary>
		/// Clears both containers but leaves StartEventData as it was set.
		/// </summary>
		public static void ResetData()
		{
			DataContainerServer.ResetData();
			DataContainerSession.ResetData();
		}

		public static bool IsNotUnderSanctions(int userId) => !IsUnderSanctions(userId);
		/// <summary>
		/// Creates an empty SanctionsData if none is stored. Contains scans the array linearly.
		/// </summary>
		public static bool IsUnderSanctions(int userId) => GetOrInitServer<SanctionsData>(DataIds.Sanctions).UserIds.Contains(userId);
		
		#endregion Public Static Methods

		
		#region Get/Has

		/// <summary>
		/// Delegates to the server container, which stores a new TData under dataId when nothing is
		/// there yet.
		/// </summary>
		public static TData GetOrInitServer<TData>(int dataId) where TData : ServerSharedData, new()
			=> DataContainerServer.GetOrInit<TData>(dataId);

		/// <summary>
		/// Under the id that the data type sets for itself.
		/// </summary>
		public static TData GetOrInitServer<TData>() where TData : ServerSharedData, new()
			=> GetOrInitServer<TData>(new TData().DataId);
		
		public static TData GetOrInitSession<TData>(int dataId) where TData : SessionSharedData, new()
			=> DataContainerSession.GetOrInit<TData>(dataId);
		
		/// <summary>
		/// Unlike GetOrInitServer, these checks create nothing.
		/// </summary>
		public static bool HasServerData(int dataId) => DataContainerServer.HasData(dataId);
		public static bool HasSessionData(int dataId) => DataContainerSession.HasData(dataId);

		#endregion Get/Has
		
		
		#region Server/Session data handling

		public static void Handle(ServerSharedData data)
		{
			// Dispatches only when the container accepts the record as newer, so a record at an
			// equal or older version produces no event.
			if (DataContainerServer.UpdateIfNewerVersion(data))
				EventBus.Dispatching.Dispatch(data);
		}

		public static void Handle(SessionSharedData data)
		{
			if (DataContainerSession.UpdateIfNewerVersion(data))
				EventBus.Dispatching.Dispatch(data);
		}
		
		#endregion Server/Session data handling


		#region Static Fields

		/// <summary>
		/// One bus carries both server and session records, typed by their common base
		/// SharedStoredData.
		/// </summary>
		private static readonly EventBus<SharedStoredData> EventBus = new();
		private static readonly StoredDataContainer<ServerSharedData> DataContainerServer = new();
		private static readonly StoredDataContainer<SessionSharedData> DataContainerSession = new();
		
		#endregion Static Fields
	}
}
