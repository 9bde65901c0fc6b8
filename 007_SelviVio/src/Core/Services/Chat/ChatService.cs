using System;
using System.Collections.Generic;
using System.Linq;
using ChatServer;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat.Constants;
using SelviVio.Core.Services.Chat.Model.Configs;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Interfaces;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.AssFramework.Core.Services;
using PrinoNo.CoreLib.Patterns.EventBus;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Core.Services.Chat
{
    /// <summary>
    /// Static facade over the chat client, pumped by one scene instance. Hidden channels carry
    /// stored and volatile data to DataEvents; visible channels (permanent, special, users' and
    /// private ones) keep the last messages for the chat screens. The channels wanted are kept
    /// while disconnected and subscribed again on each connect, in one batch per SubscribeInterval.
    /// </summary>
    public class ChatService : BaseMonoService<ChatService>, IChatClientListener
    {
        public static event Action OnSelectedChannelChanged = () => { };
        public static event Action<VisibleChannel> OnVisibleChannelAdded = _ => { };
        public static event Action<VisibleChannel> OnVisibleChannelRemoved = _ => { };
        public static event Action<VisibleChannel> OnMessagesRemoved = _ => { };
        public static event Action<VisibleChannel, VisibleMessageData> OnVisibleMessageAdded = (_, _) => { };
        public static event Action OnNotificationsDirty = () => { };
        public static event Action OnSpecialChannelStateChanged = () => { };
        public static event Action<int> OnWantSendMessage = _ => { };
        public static event Action<LocationVisibleData> OnWantTeleport = _ => { };

        private static readonly EventBus<SerializedData> EventBus = new();
        /// <summary>
        /// Every channel the client is to be subscribed to, hidden and visible.
        /// </summary>
        private static readonly HashSet<string> ChannelNames = new();
        /// <summary>
        /// Channels wanted since the last batch of subscriptions went to the client.
        /// </summary>
        private static readonly HashSet<string> ChannelsToSubscribe = new();
        private static readonly List<VisibleChannel> VisibleChannels = new();
        private static readonly Dictionary<string, List<VisibleMessageData>> MessagesByChannel = new();
        private static readonly Dictionary<int, ActivityDataIds> RunningActivities = new();
        private static readonly List<int> ObservedRooms = new();

        private static ChatClient _client;
        private static VisibleChannel _selectedChannel;
        private static int _roomId;
        private static float _lastSubscribeTime = float.NegativeInfinity;

        public static IEventBusHandling<SerializedData> DataEvents => EventBus;

        public static bool NeedToConnect => _client == null || !_client.IsConnected && !_client.IsConnecting;

        public static bool CanChat => _client != null && _client.IsConnected;

        public static bool IsSpecialChannelPresent => GetSpecialChannelIfPresent() != null;

        #region Connection

        /// <summary>
        /// Adds the shared hidden channels and the permanent visible ones, then connects as the
        /// current user; the channels are subscribed once connected.
        /// </summary>
        public static void Connect()
        {
            foreach (var dataId in DataIds.ServerSharedIds)
                SubscribeChannel(ChannelsUtil.GetServerSharedChannelName(dataId));
            foreach (var dataId in DataIds.SessionSharedIds)
                SubscribeChannel(ChannelsUtil.GetSessionSharedChannelName(dataId));
            SubscribeChannel(ChannelsUtil.GetVolatileSharedChannelName());

            foreach (var channel in ConfigModule.GetConfig<ChatConfig>()._permanentVisibleChannels)
                AddPublicChannelIfNotYet(ChannelsUtil.GetPermanentChannelName(channel));

            _client = new ChatClient(Instance) { MessageLimit = ChatValues.ChatClientMessageLimit };
            _client.Connect(UsersModel.CurrentUserIdAsString);
        }

        public static void Disconnect() => _client?.Disconnect();

        #endregion

        #region Hidden sending

        /// <summary>
        /// Spread by the data's level; data with no volatile distribution is not sent.
        /// </summary>
        public static void SendHiddenPublic(VolatileSerializedData data)
        {
            var activityId = data is VolatileActivityData activityData ? activityData.ActivityId : 0;
            PublishVolatile(data.Level, activityId, MessagesUtil.PrepareMessage(data));
        }

        public static void SendHiddenPrivate(int userId, VolatileSerializedData data)
            => SendPrivate(userId, MessagesUtil.PrepareMessage(data));

        public static void SendServerShared(ServerSharedData data)
            => Publish(ChannelsUtil.GetServerSharedChannelName(data.DataId), SerializedData.Serialize(data));

        public static void SendSessionShared(SessionSharedData data)
            => Publish(ChannelsUtil.GetSessionSharedChannelName(data.DataId), SerializedData.Serialize(data));

        public static void SendServerActivity(ServerActivityData data)
            => Publish(ChannelsUtil.GetServerActivityChannelName(data.ActivityId, data.DataId), SerializedData.Serialize(data));

        public static void SendSessionActivity(SessionActivityData data)
            => Publish(ChannelsUtil.GetSessionActivityChannelName(data.ActivityId, data.DataId), SerializedData.Serialize(data));

        public static void SendUserStoredAsVolatile(UserStoredData data, VolatileLevel level, int activityId)
            => PublishVolatile(level, activityId, SerializedData.Serialize(data));

        #endregion

        #region Rooms and activities

        /// <summary>
        /// Moves the room channel to the new room and the nearby-rooms channels to the observed
        /// rooms; the list is copied, as the caller keeps changing it.
        /// </summary>
        public static void HandleRoomChanged(int roomId, List<int> roomsToObserve)
        {
            UnsubscribeChannel(ChannelsUtil.GetVolatileRoomChannelName(_roomId));
            ObservedRooms.ForEach(r => UnsubscribeChannel(ChannelsUtil.GetVolatileNearbyRoomsChannelName(r)));

            _roomId = roomId;
            ObservedRooms.Clear();
            ObservedRooms.AddRange(roomsToObserve);

            SubscribeChannel(ChannelsUtil.GetVolatileRoomChannelName(_roomId));
            ObservedRooms.ForEach(r => SubscribeChannel(ChannelsUtil.GetVolatileNearbyRoomsChannelName(r)));
        }

        public static void HandleActivityPrepareRunning(int activityId, List<int> serverDataIds, List<int> sessionDataIds)
        {
            HandleActivityFinish(activityId);

            var dataIds = new ActivityDataIds(activityId, serverDataIds, sessionDataIds);
            RunningActivities[activityId] = dataIds;
            GetActivityChannelNames(dataIds).ForEach(SubscribeChannel);
        }

        public static void HandleActivityFinish(int activityId)
        {
            if (RunningActivities.Remove(activityId, out var dataIds))
                GetActivityChannelNames(dataIds).ForEach(UnsubscribeChannel);
        }

        #endregion

        #region Visible channels

        public static VisibleChannel GetSelectedChannel() => _selectedChannel;

        public static void SelectChannel(VisibleChannel channel)
        {
            _selectedChannel = channel;
            TryCatchUtil.TryInvoke(OnSelectedChannelChanged);
        }

        public static IReadOnlyList<VisibleChannel> GetVisibleChannels() => VisibleChannels;

        /// <summary>
        /// The listed private channel with the user, or a new one that is not listed yet.
        /// </summary>
        public static VisibleChannel GetVisibleChannelForPrivate(int userId)
        {
            var channelName = userId.ToString();
            return FindVisibleChannel(channelName) ?? new VisibleChannel(channelName, false);
        }

        public static void AddVisibleChannelForPrivateIfNotYet(VisibleChannel channel)
        {
            if (FindVisibleChannel(channel.ChannelName) == null)
                AddVisibleChannel(channel);
        }

        /// <summary>
        /// Subscribes the owner and invites the other users, who subscribe when the invite comes.
        /// </summary>
        public static void CreateVisibleUsersChannel(string visibleName, string avatarAddress, int ownerUserId, int[] userIds)
        {
            var channelName = ChannelsUtil.GetUsersChannelName(ownerUserId, avatarAddress, visibleName);
            AddPublicChannelIfNotYet(channelName);

            foreach (var userId in userIds.Where(id => id != ownerUserId))
                SendHiddenPrivate(userId, new InviteToChannelData { ChannelName = channelName });
        }

        public static bool IsSubscribedTo(MetaVisibleChannel channel)
            => FindVisibleChannel(ChannelsUtil.GetChannelName(channel)) != null;

        public static void Subscribe(MetaVisibleChannel channel)
            => AddPublicChannelIfNotYet(ChannelsUtil.GetChannelName(channel));

        public static void Unsubscribe(MetaVisibleChannel channel)
        {
            var visibleChannel = FindVisibleChannel(ChannelsUtil.GetChannelName(channel));
            if (visibleChannel != null)
                RemoveVisibleChannel(visibleChannel);
        }

        public static VisibleChannel GetSpecialChannelIfPresent() => VisibleChannels.Find(ChannelsUtil.IsSpecial);

        #endregion

        #region Visible messages

        public static void SendVisible(VisibleChannel channel, VisibleMessageData data)
        {
            var packed = MessagesUtil.PrepareMessage(data);

            if (channel.IsPublic)
                Publish(channel.ChannelName, packed);
            else
                SendPrivate(int.Parse(channel.ChannelName), packed);
        }

        /// <summary>
        /// Empty for a channel that is not listed.
        /// </summary>
        public static List<VisibleMessageData> GetMessages(VisibleChannel channel)
            => MessagesByChannel.TryGetValue(channel.ChannelName, out var messages) ? messages : new List<VisibleMessageData>();

        /// <summary>
        /// The last message shown: those of sanctioned senders are not.
        /// </summary>
        public static VisibleMessageData GetLastMessage(VisibleChannel channel) => GetMessages(channel).LastOrDefault(IsNotUnderSanctions);

        public static int GetNumMessages(VisibleChannel channel) => GetMessages(channel).Count;

        /// <summary>
        /// Messages of sanctioned senders are not shown, so they are not counted.
        /// </summary>
        public static int GetNumNonReadMessages(VisibleChannel channel)
            => MessagesUtil.GetNumNonRead(GetMessages(channel).Where(IsNotUnderSanctions));

        public static int GetNumTotalNonReadMessages() => VisibleChannels.Sum(GetNumNonReadMessages);

        public static bool IsNotUnderSanctions(VisibleMessageData message)
            => SharedModel.IsNotUnderSanctions(message.SenderUserId);

        public static void DispatchNotificationsDirty() => TryCatchUtil.TryInvoke(OnNotificationsDirty);

        public static void DispatchWantSendMessage(int userId) => TryCatchUtil.TryInvoke(OnWantSendMessage, userId);

        public static void DispatchWantTeleport(LocationVisibleData data) => TryCatchUtil.TryInvoke(OnWantTeleport, data);

        #endregion

        #region Receiving

        private void Update()
        {
            _client?.Service();
            SubscribeWaitingIfTime();
        }

        void IChatClientListener.OnConnected() => ChannelsToSubscribe.UnionWith(ChannelNames);

        void IChatClientListener.OnMessage(string channelName, string senderId, object message)
            => HandleMessage(message, () => FindVisibleChannel(channelName));

        /// <summary>
        /// A private message opens the private channel with the other user if it is not listed yet.
        /// </summary>
        void IChatClientListener.OnPrivateMessage(string channelName, string senderId, object message)
            => HandleMessage(message, () =>
            {
                var channel = GetVisibleChannelForPrivate(int.Parse(ChannelsUtil.GetNameForPrivate(UsersModel.CurrentUserIdAsString, channelName)));
                AddVisibleChannelForPrivateIfNotYet(channel);
                return channel;
            });

        /// <summary>
        /// The user stored data that the message brings goes to the handlers before the message
        /// itself; a visible message also goes into its channel, and an invite subscribes to the
        /// users' channel it names.
        /// </summary>
        private static void HandleMessage(object message, Func<VisibleChannel> getVisibleChannel)
        {
            var data = SerializedData.Deserialize(message);
            if (data == null)
                return;

            if (data is IVolatileWithUserStoredData withUserStored)
            {
                foreach (var userStored in withUserStored.GetUserStored())
                    EventBus.Dispatching.Dispatch(userStored);
            }

            if (data is VisibleMessageData visibleMessage)
            {
                var channel = getVisibleChannel();
                if (channel != null)
                    AddMessage(channel, visibleMessage);
            }

            if (data is InviteToChannelData invite)
                AddPublicChannelIfNotYet(invite.ChannelName);

            EventBus.Dispatching.Dispatch(data);
        }

        /// <summary>
        /// Over the history limit the oldest messages are dropped; the screens trim their items to
        /// GetNumMessages.
        /// </summary>
        private static void AddMessage(VisibleChannel channel, VisibleMessageData message)
        {
            var messages = MessagesByChannel[channel.ChannelName];
            messages.Add(message);
            if (messages.Count > ChatValues.VisibleNumHistory)
                messages.RemoveRange(0, ChatValues.NumOldMessagesToRemove);

            TryCatchUtil.TryInvoke(OnVisibleMessageAdded, channel, message);
            DispatchNotificationsDirty();
        }

        #endregion

        #region Channels

        private static VisibleChannel FindVisibleChannel(string channelName)
            => VisibleChannels.Find(c => c.ChannelName == channelName);

        private static void AddPublicChannelIfNotYet(string channelName)
        {
            SubscribeChannel(channelName);
            if (FindVisibleChannel(channelName) == null)
                AddVisibleChannel(new VisibleChannel(channelName, true));
        }

        /// <summary>
        /// The first channel listed becomes the selected one.
        /// </summary>
        private static void AddVisibleChannel(VisibleChannel channel)
        {
            VisibleChannels.Add(channel);
            MessagesByChannel[channel.ChannelName] = new List<VisibleMessageData>();
            TryCatchUtil.TryInvoke(OnVisibleChannelAdded, channel);

            if (channel.IsSpecialChannel)
                TryCatchUtil.TryInvoke(OnSpecialChannelStateChanged);
            if (_selectedChannel == null)
                SelectChannel(channel);
        }

        /// <summary>
        /// The channel's messages go with it; when it was selected, the first channel left is
        /// selected.
        /// </summary>
        private static void RemoveVisibleChannel(VisibleChannel channel)
        {
            UnsubscribeChannel(channel.ChannelName);
            VisibleChannels.Remove(channel);
            MessagesByChannel.Remove(channel.ChannelName);
            TryCatchUtil.TryInvoke(OnMessagesRemoved, channel);
            TryCatchUtil.TryInvoke(OnVisibleChannelRemoved, channel);

            if (channel.IsSpecialChannel)
                TryCatchUtil.TryInvoke(OnSpecialChannelStateChanged);
            if (_selectedChannel == channel)
                SelectChannel(VisibleChannels.FirstOrDefault());
            DispatchNotificationsDirty();
        }

        private static List<string> GetActivityChannelNames(ActivityDataIds dataIds)
        {
            var names = dataIds.ServerDataIds.ConvertAll(id => ChannelsUtil.GetServerActivityChannelName(dataIds.ActivityId, id));
            names.AddRange(dataIds.SessionDataIds.ConvertAll(id => ChannelsUtil.GetSessionActivityChannelName(dataIds.ActivityId, id)));
            names.Add(ChannelsUtil.GetVolatileActivityChannelName(dataIds.ActivityId));
            return names;
        }

        private static void SubscribeChannel(string channelName)
        {
            if (ChannelNames.Add(channelName) && CanChat)
                ChannelsToSubscribe.Add(channelName);
        }

        /// <summary>
        /// A channel still waiting for its batch is only taken out of it.
        /// </summary>
        private static void UnsubscribeChannel(string channelName)
        {
            if (ChannelNames.Remove(channelName) && !ChannelsToSubscribe.Remove(channelName) && CanChat)
                _client.Unsubscribe(channelName);
        }

        /// <summary>
        /// The channels wanted since the last batch go to the client together, at most once per
        /// SubscribeInterval.
        /// </summary>
        private static void SubscribeWaitingIfTime()
        {
            if (ChannelsToSubscribe.Count == 0 || !CanChat || Time.time < _lastSubscribeTime + ChatValues.SubscribeInterval)
                return;

            _client.Subscribe(ChannelsToSubscribe.ToArray());
            ChannelsToSubscribe.Clear();
            _lastSubscribeTime = Time.time;
        }

        #endregion

        #region Client

        /// <summary>
        /// The current room's channel for Room and NearbyRooms; NoVolatileDistribution has none.
        /// </summary>
        private static void PublishVolatile(VolatileLevel level, int activityId, object[] packed)
        {
            var channelName = level switch
            {
                VolatileLevel.Shared => ChannelsUtil.GetVolatileSharedChannelName(),
                VolatileLevel.Room => ChannelsUtil.GetVolatileRoomChannelName(_roomId),
                VolatileLevel.NearbyRooms => ChannelsUtil.GetVolatileNearbyRoomsChannelName(_roomId),
                VolatileLevel.Activity => ChannelsUtil.GetVolatileActivityChannelName(activityId),
                _ => null
            };

            if (channelName != null)
                Publish(channelName, packed);
        }

        /// <summary>
        /// Dropped while not connected, as the client cannot send then.
        /// </summary>
        private static void Publish(string channelName, object[] packed)
        {
            if (CanChat)
                _client.PublishMessage(channelName, packed);
        }

        private static void SendPrivate(int userId, object[] packed)
        {
            if (CanChat)
                _client.SendPrivateMessage(userId.ToString(), packed);
        }

        #endregion
    }
}
