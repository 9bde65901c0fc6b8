/*
 * Integration tests of ChatService and CommunicationSystem over the chat hub. Each test resets the
 * hub, Firestore and the user model, joins event 77 as user 1, and waits until chatting is
 * possible. OtherChatUser objects act as other users' clients: Publish and SendTo queue messages,
 * Exchange moves the traffic, and Last<T> and Received show what they got. The tests cover
 * reconnecting, shared and activity data, volatile room channels, private and invited channels,
 * history trimming with unread counts, sanctions filtering, and the room-bound questions channel.
 */
using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using ChatServer;
using Firebase.Firestore;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.Chat
{
    /// <summary>
    /// The current user is 1, connected through ChatService; other users are played on their own
    /// stand-in clients. CommunicationSystem wires ChatService's data to the models, once.
    /// </summary>
    public class ChatTests
    {
        /// <summary>
        /// The current user's id; checks that a received message's sender or UserId equals Me show
        /// it came from this client.
        /// </summary>
        private const int Me = 1;

        /// <summary>
        /// A static constructor runs once for the class, so these Init calls are not repeated for
        /// each test.
        /// </summary>
        static ChatTests()
        {
            ServerService.Init();
            CommunicationSystem.Init();
        }

        public ChatTests()
        {
            World.Clear();
            // Resetting the hub and Firestore keeps channels, subscriptions and documents from one
            // test out of the next.
            ChatHub.ResetAll();
            FirebaseFirestore.ResetAll();
            UsersModel.PrepareCurrent(Me, 0);
            // Every test runs inside event 77, which some channel names below may depend on.
            SharedModel.PrepareEventWith(new StartEventData { _eventId = 77 });
            ChatService.Connect();
            // Fails the constructor if ChatService cannot chat within five frames.
            Assert.True(Host.FramesUntil(() => ChatService.CanChat, 5));
            // Until the connect's batch of subscriptions has gone out and its interval has passed.
            Host.Frames(10);
        }

        /// <summary>
        /// Throws if no visible channel is named Global, so the tests that use it need that
        /// permanent channel.
        /// </summary>
        private static VisibleChannel Global => ChatService.GetVisibleChannels().First(c => c.ShownName == "Global");

        [Fact]
        public void ReconnectingSubscribesAgainTheChannelsWanted()
        {
            ChatService.Subscribe(new MetaVisibleChannel { _visibleName = "Lobby" });
            var lobby = ChatService.GetVisibleChannels().Single(c => c.ShownName == "Lobby");
            ChatService.Disconnect();
            // Disconnect alone leaves NeedToConnect set; Connect clears it, but chatting is not
            // possible at once.
            Assert.True(ChatService.NeedToConnect);

            ChatService.Connect();
            Assert.False(ChatService.NeedToConnect);
            Assert.False(ChatService.CanChat);
            // The channels go to the client in the next batch of subscriptions.
            Host.Frames(4);
            // The message reaches the current user only if Lobby was subscribed again after the
            // reconnect.
            var other = new OtherChatUser(9, lobby.ChannelName);
            other.Publish(lobby.ChannelName, new TextVisibleData { SenderUserId = 9, Text = "back" });
            other.Exchange();

            Assert.Equal("back", ((TextVisibleData)ChatService.GetLastMessage(lobby)).Text);
        }

        [Fact]
        public void ServerSharedDataGoesToOthersAndComesBackIntoSharedModel()
        {
            // The other user listens on shared channel 0; the handler counts how often SharedModel
            // dispatches data.
            var other = new OtherChatUser(2, ChannelsUtil.GetServerSharedChannelName(0));
            var dispatched = 0;
            System.Action<UniversalServerSharedData> handler = _ => dispatched++;
            SharedModel.DataEvents.AddHandler(handler);

            var data = new UniversalServerSharedData { DataId = 0 };
            data.Data.Int = 41;
            // The sent data reaches the other user and also comes back into SharedModel. It is
            // dispatched exactly once.
            CommunicationSystem.SendServerShared(data);
            other.Exchange();
            SharedModel.DataEvents.RemoveHandler(handler);

            Assert.Equal(41, other.Last<UniversalServerSharedData>().Data.Int);
            Assert.Equal(41, SharedModel.GetOrInitServer<UniversalServerSharedData>(0).Data.Int);
            Assert.Equal(1, dispatched);
        }

        [Fact]
        public void ActivityDataArrivesOnlyWhileTheActivityRuns()
        {
            var channelName = ChannelsUtil.GetServerActivityChannelName(501, 0);
            // Listens on the activity's server channel and its volatile channel, so both the data
            // and the session-user message can be seen.
            var other = new OtherChatUser(2, channelName, ChannelsUtil.GetVolatileActivityChannelName(501));
            // Activity 501 is marked running with data id 0, which subscribes the current user to
            // its channel.
            ChatService.HandleActivityPrepareRunning(501, new List<int> { 0 }, new List<int>());
            other.Exchange();

            var data = new UniversalServerActivityData { ActivityId = 501, DataId = 0, Version = 3 };
            data.Data.Int = 5;
            other.Publish(channelName, data);
            // Passing the activity id sends the current RoomAreaData on the activity's volatile
            // channel.
            CommunicationSystem.SendSessionUser(UsersModel.CurrentRoomArea, 501);
            other.Exchange();
            Assert.Equal(5, ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(501, 0).Data.Int);
            Assert.Equal(Me, other.Last<RoomAreaData>().UserId);

            // After the finish, version 4 with value 6 is ignored, so the stored value stays 5.
            ChatService.HandleActivityFinish(501);
            other.Exchange();
            data.Version = 4;
            data.Data.Int = 6;
            other.Publish(channelName, data);
            other.Exchange();
            Assert.Equal(5, ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(501, 0).Data.Int);
        }

        [Fact]
        public void UserDataOfAPingReachesUsersModelAndOwnUserDataReachesNearbyRooms()
        {
            // Room 201 with nearby rooms 200 and 201; the four frames let the resulting
            // subscriptions go out.
            ChatService.HandleRoomChanged(201, new List<int> { 200, 201 });
            Host.Frames(4);
            var other = new OtherChatUser(2, ChannelsUtil.GetVolatileNearbyRoomsChannelName(201));
            var badges = new List<BadgeData>();
            System.Action<BadgeData> handler = badges.Add;
            UsersModel.DataEvents.AddHandler(handler);

            // A ping on room 200's nearby channel carries a badge, which must reach UsersModel and
            // its event exactly once.
            other.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(200), new UserPingData
            {
                SenderUserId = 2,
                Badge = new BadgeData { UserId = 2, Version = 1, Name = "Ann Lee" }
            });
            UsersModel.CurrentRoomArea.AreaIndex = 3;
            // Area index 3 is sent on the nearby channel of room 201, where the other user
            // listens.
            CommunicationSystem.SendSessionUser(UsersModel.CurrentRoomArea);
            other.Exchange();
            UsersModel.DataEvents.RemoveHandler(handler);

            Assert.Equal("Ann Lee", UsersModel.GetBadge(2).Name);
            Assert.Equal(2, Assert.Single(badges).UserId);
            Assert.Equal(3, other.Last<RoomAreaData>().AreaIndex);
        }

        [Fact]
        public void RoomChangeMovesTheVolatileRoomChannels()
        {
            // Moving from 301 (nearby 300 and 301) to 310 alone must drop the old channels.
            ChatService.HandleRoomChanged(301, new List<int> { 300, 301 });
            ChatService.HandleRoomChanged(310, new List<int> { 310 });
            var other = new OtherChatUser(3, ChannelsUtil.GetVolatileRoomChannelName(310));

            other.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(300), new RoomAreaData { UserId = 3, Version = 1, RoomId = 300 });
            other.Publish(ChannelsUtil.GetVolatileRoomChannelName(301), new RoomAreaData { UserId = 3, Version = 2, RoomId = 301 });
            other.Exchange();
            // Version 0 means no room data from user 3 was stored, so messages on 300 and 301 were
            // not received.
            Assert.Equal(0, UsersModel.GetRoomAreaData(3).Version);

            // Room 310's nearby channel is still subscribed, so this version 3 message is stored.
            other.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(310), new RoomAreaData { UserId = 3, Version = 3, RoomId = 310 });
            // VolatileLevel.Room sends the sit data on room 310's channel, where the other user
            // listens.
            CommunicationSystem.SendSessionUser(UsersModel.CurrentSitData, VolatileLevel.Room);
            other.Exchange();
            Assert.Equal(310, UsersModel.GetRoomAreaData(3).RoomId);
            Assert.Equal(Me, other.Last<SitData>().UserId);
        }

        [Fact]
        public void HiddenPrivateRequestIsAnsweredPrivatelyWithTheBadge()
        {
            UsersModel.CurrentBadge.Name = "Me Myself";
            var other = new OtherChatUser(4);

            // The request goes straight to user 1; the reply goes back only to the requester, with
            // the current badge name.
            other.SendTo(Me, new BadgeRequestData { SenderUserId = 4 });
            other.Exchange();

            var response = other.Last<BadgeResponseData>();
            Assert.Equal(Me, response.SenderUserId);
            Assert.Equal("Me Myself", response.BadgeData.Name);
        }

        [Fact]
        public void PermanentChannelCarriesVisibleMessagesBothWays()
        {
            var other = new OtherChatUser(2, Global.ChannelName);
            var added = new List<(VisibleChannel, VisibleMessageData)>();
            System.Action<VisibleChannel, VisibleMessageData> handler = (c, m) => added.Add((c, m));
            // The event fires for incoming messages and for the current user's own sent messages,
            // in that order, both on Global.
            ChatService.OnVisibleMessageAdded += handler;

            other.Publish(Global.ChannelName, new TextVisibleData { SenderUserId = 2, Text = "hi all" });
            other.Exchange();
            ChatService.SendVisible(Global, new TextVisibleData { Text = "hello" });
            other.Exchange();
            ChatService.OnVisibleMessageAdded -= handler;

            Assert.Equal(new[] { "hi all", "hello" }, added.Select(a => ((TextVisibleData)a.Item2).Text));
            Assert.All(added, a => Assert.Same(Global, a.Item1));
            Assert.Equal("hello", ((TextVisibleData)ChatService.GetLastMessage(Global)).Text);
            Assert.Equal(Me, other.Last<TextVisibleData>().SenderUserId);
        }

        [Fact]
        public void PrivateMessagesOpenOneChannelPerOtherUser()
        {
            var other = new OtherChatUser(5);
            var opened = new List<VisibleChannel>();
            System.Action<VisibleChannel> handler = opened.Add;
            ChatService.OnVisibleChannelAdded += handler;

            other.SendTo(Me, new TextVisibleData { SenderUserId = 5, Text = "psst" });
            other.Exchange();
            // A private channel is named by the other user's id, is not public, and is added only
            // once, even though messages go both ways.
            var channel = ChatService.GetVisibleChannelForPrivate(5);
            ChatService.SendVisible(channel, new TextVisibleData { Text = "yes?" });
            other.Exchange();
            ChatService.OnVisibleChannelAdded -= handler;

            Assert.Same(channel, Assert.Single(opened));
            Assert.False(channel.IsPublic);
            Assert.Equal("5", channel.ChannelName);
            Assert.Equal(new[] { "psst", "yes?" }, ChatService.GetMessages(channel).Select(m => ((TextVisibleData)m).Text));
            Assert.Equal("yes?", other.Last<TextVisibleData>().Text);
        }

        [Fact]
        public void UsersChannelInvitesItsMembersWhoThenTalkInIt()
        {
            var other = new OtherChatUser(6);
            // Creates channel Team for Me and user 6; user 6 receives one message only, the
            // invite, which carries the channel name.
            ChatService.CreateVisibleUsersChannel("Team", string.Empty, Me, new[] { Me, 6 });
            other.Exchange();

            var invite = other.Last<InviteToChannelData>();
            var channel = ChatService.GetVisibleChannels().Single(c => c.ChannelName == invite.ChannelName);
            Assert.Equal("Team", channel.ShownName);
            Assert.Single(other.Received);

            // The invited user must subscribe before publishing; its message then becomes the
            // channel's last.
            other.Client.Subscribe(invite.ChannelName);
            other.Publish(invite.ChannelName, new TextVisibleData { SenderUserId = 6, Text = "joined" });
            other.Exchange();
            Assert.Equal("joined", ((TextVisibleData)ChatService.GetLastMessage(channel)).Text);
        }

        [Fact]
        public void InviteFromAnotherUserSubscribesToTheirChannel()
        {
            var other = new OtherChatUser(7);
            var channelName = ChannelsUtil.GetUsersChannelName(7, string.Empty, "Seven's");
            // The other user subscribes to its own channel first so it can receive the reply sent
            // there.
            other.Client.Subscribe(channelName);

            // The invite makes the current user subscribe and list the channel, so a message can
            // be sent on it right away.
            other.SendTo(Me, new InviteToChannelData { SenderUserId = 7, ChannelName = channelName });
            other.Exchange();
            ChatService.SendVisible(ChatService.GetVisibleChannels().Single(c => c.ChannelName == channelName), new TextVisibleData { Text = "thanks" });
            other.Exchange();

            Assert.Equal("thanks", other.Last<TextVisibleData>().Text);
        }

        [Fact]
        public void HistoryIsTrimmedAndUnreadMessagesAreCounted()
        {
            var meta = new MetaVisibleChannel { _visibleName = "History" };
            // The four frames let the subscription go out before the other user publishes.
            ChatService.Subscribe(meta);
            var channel = ChatService.GetVisibleChannels().Single(c => c.ShownName == "History");
            Host.Frames(4);
            var other = new OtherChatUser(2, channel.ChannelName);
            var dirty = 0;
            System.Action handler = () => dirty++;
            ChatService.OnNotificationsDirty += handler;
            var totalBefore = ChatService.GetNumTotalNonReadMessages();

            // 21 messages produce 21 notification events, but only the last 11 are kept: 11 to 21,
            // with "11" first.
            for (var i = 1; i <= 21; i++)
                other.Publish(channel.ChannelName, new TextVisibleData { SenderUserId = 2, Text = i.ToString() });
            other.Exchange();
            ChatService.OnNotificationsDirty -= handler;

            Assert.Equal(21, dirty);
            Assert.Equal(11, ChatService.GetNumMessages(channel));
            Assert.Equal("11", ((TextVisibleData)ChatService.GetMessages(channel)[0]).Text);
            // Marking one of the 11 as read leaves 10 unread; the total rises by those 10 over its
            // earlier value.
            ChatService.GetMessages(channel)[0].MarkAsRead();
            Assert.Equal(10, ChatService.GetNumNonReadMessages(channel));
            Assert.Equal(totalBefore + 10, ChatService.GetNumTotalNonReadMessages());

            // Unsubscribing clears the channel's messages and takes its unread count out of the
            // total.
            ChatService.Unsubscribe(meta);
            Assert.False(ChatService.IsSubscribedTo(meta));
            Assert.Equal(0, ChatService.GetNumMessages(channel));
            Assert.Equal(totalBefore, ChatService.GetNumTotalNonReadMessages());
        }

        [Fact]
        public void MessagesOfSanctionedSendersAreFilteredAndNotCounted()
        {
            var other = new OtherChatUser(8, Global.ChannelName);
            other.Client.Subscribe(ChannelsUtil.GetServerSharedChannelName(6));
            var unreadBefore = ChatService.GetNumNonReadMessages(Global);

            // Shared data id 6 lists user 8 as sanctioned; version 1000 is above any stored
            // version, so it is accepted.
            other.Publish(ChannelsUtil.GetServerSharedChannelName(6), new SanctionsData { UserIds = new[] { 8 }, Version = 1000 });
            other.Publish(Global.ChannelName, new TextVisibleData { SenderUserId = 8, Text = "spam" });
            other.Exchange();

            Assert.True(SharedModel.IsUnderSanctions(8));
            // The message is still stored as the last in GetMessages, but GetLastMessage skips it
            // and it adds no unread count.
            Assert.False(ChatService.IsNotUnderSanctions(ChatService.GetMessages(Global).Last()));
            Assert.NotEqual("spam", (ChatService.GetLastMessage(Global) as TextVisibleData)?.Text);
            Assert.Equal(unreadBefore, ChatService.GetNumNonReadMessages(Global));
            // Users not in the list, such as user 2, pass the check.
            Assert.True(ChatService.IsNotUnderSanctions(new TextVisibleData { SenderUserId = 2 }));
        }

        [Fact]
        public void TheSpecialQuestionsChannelComesInTheHallAndShowsWhatWaitsForIt()
        {
            // Builds rooms with the character at x = -15, which places it where the questions
            // channel is present.
            var character = Core.NavigationTests.BuildRoomsAndCharacter(1, new Vector3(-15, 0, 0));
            Button question = null;
            Host.Build(() =>
            {
                question = World.Add<Button>();
                Scenes.QuestionsChannel(null);
                Scenes.SpecialChannelGate(null, question.gameObject);
            });
            // Before the first frame, neither the channel nor the gate's button is active.
            Assert.False(ChatService.IsSpecialChannelPresent);
            Assert.False(question.gameObject.activeSelf);

            Host.Frame();
            Assert.Equal("Questions", ChatService.GetSpecialChannelIfPresent().ShownName);
            Assert.True(question.gameObject.activeSelf);

            // Moving the character to x = 15 removes the special channel and hides the button on
            // the next frame.
            character.position = new Vector3(15, 0, 0);
            Host.Frame();
            Assert.False(ChatService.IsSpecialChannelPresent);
            Assert.False(question.gameObject.activeSelf);
        }
    }
}
