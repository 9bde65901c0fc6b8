/*
 * Static in-memory store of activity data, kept in two maps, one for server data and one for
 * session data, each addressed by activity id and data id. Incoming data goes through Handle,
 * which stores it only when the map accepts it as a newer version. Accepted data is then announced
 * on one event bus shared by both kinds. Reads go through GetOrInit, which returns the stored item
 * or a new one of the requested type. The reset methods clear all activities, or one activity, in
 * both maps together.
 */
#region

using SelviVio.Libs.SerializationLib.Model.Data.Stored;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using PrinoNo.CoreLib.Patterns.EventBus;

#endregion

namespace SelviVio.Core.Model.Activities
{
    public static class ActivitiesModel
    {
        private static readonly EventBus<ActivityStoredData> EventBus = new EventBus<ActivityStoredData>();

        private static readonly StoredDataContainersMap<ServerActivityData> DataContainersMapServer = new StoredDataContainersMap<ServerActivityData>();
        private static readonly StoredDataContainersMap<SessionActivityData> DataContainersMapSession = new StoredDataContainersMap<SessionActivityData>();

        public static IEventBusHandling<ActivityStoredData> DataEvents => EventBus;

        public static void ResetData()
        {
            DataContainersMapServer.ResetData();
            DataContainersMapSession.ResetData();
        }

        public static void ResetDataFor(int activityId)
        {
            DataContainersMapServer.ResetDataFor(activityId);
            DataContainersMapSession.ResetDataFor(activityId);
        }

        public static TData GetOrInitServer<TData>(int activityId, int dataId) where TData : ServerActivityData, new()
        {
            var data = DataContainersMapServer.GetOrInit<TData>(activityId, dataId);
            // The id is stamped on every returned item, new or cached, so a later Handle of this
            // object is filed and announced under the activity it was fetched for.
            data.ActivityId = activityId;
            return data;
        }

        public static TData GetOrInitSession<TData>(int activityId, int dataId) where TData : SessionActivityData, new()
        {
            var data = DataContainersMapSession.GetOrInit<TData>(activityId, dataId);
            data.ActivityId = activityId;
            return data;
        }

        public static bool HasServerData(int activityId, int dataId)
        {
            return DataContainersMapServer.HasData(activityId, dataId);
        }

        public static bool HasSessionData(int activityId, int dataId)
        {
            return DataContainersMapSession.HasData(activityId, dataId);
        }

        public static void Handle(ServerActivityData data)
        {
            // Null is ignored, and nothing is dispatched when the map does not take the data, so
            // listeners hear only of data the map accepted.
            if (data is not null && DataContainersMapServer.UpdateIfNewerVersion(data.ActivityId, data))
            {
                EventBus.Dispatching.Dispatch(data);
            }
        }

        public static void Handle(SessionActivityData data)
        {
            if (data is not null && DataContainersMapSession.UpdateIfNewerVersion(data.ActivityId, data))
            {
                EventBus.Dispatching.Dispatch(data);
            }
        }
    }
}
