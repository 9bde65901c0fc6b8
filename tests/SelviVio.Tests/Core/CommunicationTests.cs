/*
 * Checks CommunicationSystem's round trips through Firestore for shared, activity and user data,
 * and its replies to chat requests that simulated other users send to the current user. The
 * constructor rebuilds the same starting point for every fact: it clears the world, resets the
 * chat hub, the Firestore documents and the users, shared and activities models, and makes user 11
 * the current user of event 88. As a result, every document path the tests write or read is rooted
 * at eventsRelated/88. Time moves only through Host frames, and each FramesUntil call sets the
 * frame budget within which the asynchronous work must finish.
 */
using SelviVio.Player;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using ChatServer;
using Firebase.Firestore;
using Photon.Pun;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Tests.Chat;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Core.CoreWorld;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// CommunicationSystem's server side (data kept in Firestore under the event, and requested
    /// back into the models) and its answers to other users' requests. The chat carriage itself is
    /// tested in ChatTests.
    /// </summary>
    public class CommunicationTests
    {
        /// <summary>
        /// The current user's id. Stored user data lands under users/11, and OtherChatUser.SendTo
        /// addresses replies to it.
        /// </summary>
        private const int Me = 11;
        /// <summary>
        /// The event prepared in the constructor; every Firestore path asserted below begins with
        /// eventsRelated/88.
        /// </summary>
        private const int EventId = 88;

        /// <summary>
        /// xUnit makes a new instance for each fact, so this reset runs before every test.
        /// </summary>
        public CommunicationTests()
        {
            // Boot only runs a class constructor, which executes at most once a process, so
            // calling it from every test adds no second set of handlers.
            World.Clear();
            Boot();
            ChatHub.ResetAll();
            FirebaseFirestore.ResetAll();
            // User 11 is prepared before the models' data is reset, so the reset starts each test
            // without values left by an earlier test.
            UsersModel.PrepareCurrent(Me, 0);
            UsersModel.ResetData();
            // The event id is prepared before SharedModel.ResetData, so the reset runs against
            // event 88.
            SharedModel.PrepareEventWith(new StartEventData { _eventId = EventId });
            SharedModel.ResetData();
            ActivitiesModel.ResetData();
            // No voice service is in these scenes; one wanted by an earlier test is forgotten.
            typeof(VoiceService).GetField("_needConnection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// Tests that exchange chat messages call this first; it fails the test unless
        /// ChatService.CanChat turns true within five frames.
        /// </summary>
        private static void Connect()
        {
            ChatService.Connect();
            Assert.True(Host.FramesUntil(() => ChatService.CanChat, 5));
        }

        /// <summary>
        /// Sending EventSettingsData writes shared/1, so this type is stored under data id 1, and
        /// the first save gives it Version 1.
        /// </summary>
        [Fact]
        public void SharedDataIsStoredUnderTheEventAndARequestBringsItBack()
        {
            var saved = false;
            CommunicationSystem.SendServerShared(new EventSettingsData { MaxPlayers = 40, DelayBeforeSwitchRoomAndChannels = 3 }, () => saved = true);
            Assert.True(Host.FramesUntil(() => saved, 5));
            var stored = Read($"eventsRelated/{EventId}/shared/1");
            // Firestore reads whole numbers back as long, hence 40L rather than 40.
            Assert.Equal(40L, stored["MaxPlayers"]);
            Assert.Equal(1L, stored["Version"]);

            // The argument 1 is the data id the document was saved under; the answer lands in
            // SharedModel.EventSettings.
            CommunicationSystem.RequestSharedUntilSuccess<EventSettingsData>(1);
            Assert.True(Host.FramesUntil(() => SharedModel.EventSettings.MaxPlayers == 40, 5));
            Assert.Equal(3f, SharedModel.EventSettings.DelayBeforeSwitchRoomAndChannels);

            // The next send counts on from the version the model holds.
            CommunicationSystem.SendServerShared(new EventSettingsData { MaxPlayers = 50 });
            // No callback is awaited for the second save; one frame is enough for the write to
            // reach the document.
            Host.Frame();
            Assert.Equal(2L, Read($"eventsRelated/{EventId}/shared/1")["Version"]);
        }

        /// <summary>
        /// The whole test runs with no chat connection; only Firestore requests and their retry
        /// timers are exercised.
        /// </summary>
        [Fact]
        public void ASharedRequestIsRetriedWhileTheServerIsUnreachableButNotForAMissingDocument()
        {
            // While this error is set, every Firestore call fails as Unavailable, so both requests
            // fail during the next five frames.
            FirebaseFirestore.SimulatedError = FirestoreError.Unavailable;
            CommunicationSystem.RequestSharedUntilSuccess<SanctionsData>(6);
            // Data id 0 has no document at this point, so once the error is cleared its retry
            // finds nothing.
            CommunicationSystem.RequestSharedUntilSuccess<UniversalServerSharedData>(0);
            Host.Frames(5);
            FirebaseFirestore.SimulatedError = null;
            Host.Frames(5);
            // The sanctions document is loaded only after both requests have failed, so only a
            // retry can bring it in.
            FirebaseFirestore.LoadDocuments($@"{{
                ""eventsRelated/{EventId}/shared/6"": {{""DataId"": 6, ""Version"": 4, ""UserIds"": [5]}}
            }}");

            // The first retry comes five seconds after the failure.
            Host.Frames(120);
            // At 5 + 5 + 120 frames the retry has not fired yet; the next 60 frames cover the
            // five-second mark.
            Assert.False(SharedModel.IsUnderSanctions(5));
            Assert.True(Host.FramesUntil(() => SharedModel.IsUnderSanctions(5), 60));

            // Universal data was missing on its retry, so it is not asked for again.
            FirebaseFirestore.LoadDocuments($@"{{
                ""eventsRelated/{EventId}/shared/0"": {{""DataId"": 0, ""Version"": 4}}
            }}");
            // Four hundred frames is far past the retry interval, and data id 0 is still absent,
            // so a missing-document answer ends its retries.
            Host.Frames(400);
            Assert.False(SharedModel.HasServerData(0));
        }

        /// <summary>
        /// Setting Version 1 and a RequestServerDataInterval of 0.1 s through Handle makes polling
        /// fast without any server round trip.
        /// </summary>
        [Fact]
        public void OnceConnectedTheSharedDataIsPolledEveryNineteenthInterval()
        {
            SharedModel.Handle(new EventSettingsData { Version = 1, RequestServerDataInterval = 0.1f });
            CommunicationSystem.Connect();
            // The document is loaded only after these frames, so the first polls find nothing.
            Host.Frames(5);
            FirebaseFirestore.LoadDocuments($@"{{
                ""eventsRelated/{EventId}/shared/0"": {{""DataId"": 0, ""Version"": 4}}
            }}");

            // Intervals of 0.1 s (3 or 4 frames each): the 19th ends after 57 to 76 frames.
            Host.Frames(50);
            // After 5 + 50 = 55 frames the nineteenth interval has not yet ended.
            Assert.False(SharedModel.HasServerData(0));
            Assert.True(Host.FramesUntil(() => SharedModel.HasServerData(0), 30));
            // Closes the connection this test opened.
            CommunicationSystem.DisconnectAll();
        }

        [Fact]
        public void ActivityDataIsStoredUnderItsActivityAndARequestBringsItBack()
        {
            // Activity 601 and data id 1 together form the path activities/601/data/1 checked
            // below.
            var data = new UniversalServerActivityData { ActivityId = 601, DataId = 1 };
            data.Data.StringArray = new[] { "round 2" };
            var saved = false;
            CommunicationSystem.SendServerActivity(data, () => saved = true);
            Assert.True(Host.FramesUntil(() => saved, 5));
            Assert.Equal(601L, Read($"eventsRelated/{EventId}/activities/601/data/1")["ActivityId"]);

            CommunicationSystem.RequestActivityUntilSuccess<UniversalServerActivityData>(601, 1);
            // Polls until the model's entry for activity 601, data 1 holds the single string that
            // was sent.
            Assert.True(Host.FramesUntil(() => ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(601, 1).Data.StringArray.Length == 1, 5));
            Assert.Equal("round 2", ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(601, 1).Data.StringArray[0]);
        }

        [Fact]
        public void UserDataIsStoredForTheCurrentUserKeptInItsPlayerPropertiesAndRequestedBack()
        {
            // UserId 99 is not kept: both the document path and the player property below hold
            // user 11, the current user.
            var data = new UniversalServerUserData { UserId = 99 };
            data.Data.Int = 3;
            var saved = false;
            CommunicationSystem.SendServerUser(data, onSuccess: () => saved = true);
            Assert.True(Host.FramesUntil(() => saved, 5));

            // The nested Data object comes back as its own dictionary, and its Int field comes
            // back as a long.
            Assert.Equal(3L, ((Dictionary<string, object>)Read($"eventsRelated/{EventId}/users/{Me}/data/0")["Data"])["Int"]);
            // The same data is serialized into the local Photon player's custom properties under
            // the key sr0.
            var property = (UniversalServerUserData)SerializedData.Deserialize(PhotonNetwork.LocalPlayer.CustomProperties["sr0"]);
            Assert.Equal(Me, property.UserId);
            Assert.Equal(3, property.Data.Int);

            // User 12's document is loaded directly, so this half of the test only covers the
            // request path.
            FirebaseFirestore.LoadDocuments($@"{{
                ""eventsRelated/{EventId}/users/12/data/0"": {{""UserId"": 12, ""DataId"": 0, ""Version"": 2, ""Data"": {{""Int"": 8}}}}
            }}");
            CommunicationSystem.RequestUserUntilSuccess<UniversalServerUserData>(12, 0);
            Assert.True(Host.FramesUntil(() => UsersModel.HasServerData(12, 0), 5));
            Assert.Equal(8, UsersModel.GetOrInitServer<UniversalServerUserData>(12, 0).Data.Int);
        }

        [Fact]
        public void ARoleCommandForMeChangesMyRolesAndIsAnswered()
        {
            Connect();
            var admin = new OtherChatUser(2);

            // This command names user 12, so it is ignored: the mask stays 0 and no response is
            // sent.
            admin.SendTo(Me, new PlayerRoleCommandData { SenderUserId = 2, UserId = 12, PlayerRolesMask = 1 });
            admin.Exchange();
            Assert.Equal(0, UsersModel.CurrentPlayerRoleMask);
            Assert.Null(admin.Last<PlayerRoleResponseData>());

            // Naming the current user with mask 6 changes the role mask and sends a response back
            // to the admin.
            admin.SendTo(Me, new PlayerRoleCommandData { SenderUserId = 2, UserId = Me, PlayerRolesMask = 6 });
            admin.Exchange();

            Assert.Equal(6, UsersModel.CurrentPlayerRoleMask);
            Assert.Equal(6, admin.Last<PlayerRoleResponseData>().PlayerRoleData.Mask);
            // The new role is also published in the player's custom properties under the key ss2.
            Assert.Equal(6, ((PlayerRoleData)SerializedData.Deserialize(PhotonNetwork.LocalPlayer.CustomProperties["ss2"])).Mask);
        }

        /// <summary>
        /// The current user holds only role bit 3 (mask 8). Four searches go to the shared channel,
        /// and only matching ones get an answer.
        /// </summary>
        [Fact]
        public void ASearchIsAnsweredWhenAFirstOrLastNameStartsWithItOrTheRoleIsHeld()
        {
            UsersModel.PrepareCurrent("Ann Lee", "Dev", "Acme", string.Empty);
            UsersModel.CurrentPlayerRole.Mask = 1L << 3;
            Connect();
            var other = new OtherChatUser(3, ChannelsUtil.GetVolatileSharedChannelName());

            // Reading the searches in order: "zed" matches no name; " le " matches the start of
            // the last name once trimmed and lowercased; "ann" with role 2 gets no answer because
            // bit 2 is not held; "zed" with role 3 is answered because bit 3 is held.
            other.Publish(ChannelsUtil.GetVolatileSharedChannelName(), new SearchRequestData { SenderUserId = 3, SearchText = "zed" });
            other.Publish(ChannelsUtil.GetVolatileSharedChannelName(), new SearchRequestData { SenderUserId = 3, SearchText = " le " });
            other.Publish(ChannelsUtil.GetVolatileSharedChannelName(), new SearchRequestData { SenderUserId = 3, SearchText = "ann", SearchRoleId = 2 });
            other.Publish(ChannelsUtil.GetVolatileSharedChannelName(), new SearchRequestData { SenderUserId = 3, SearchText = "zed", SearchRoleId = 3 });
            other.Exchange();

            var answers = other.Received.Select(r => r.data).OfType<SearchResponseData>().ToList();
            // Answers come back in the order the searches were sent.
            Assert.Equal(new[] { " le ", "zed" }, answers.Select(a => a.SearchText));
            Assert.All(answers, a => Assert.Equal("Ann Lee", a.BadgeData.Name));
            // The role search's answer carries the full mask, 1 << 3 = 8.
            Assert.Equal(8, answers[1].PlayerRoleData.Mask);
        }

        [Fact]
        public void ALocationRequestIsAnsweredWithMyRoomAndArea()
        {
            // The response echoes these two values from UsersModel.CurrentRoomArea.
            UsersModel.CurrentRoomArea.RoomId = 402;
            UsersModel.CurrentRoomArea.AreaIndex = 7;
            Connect();
            var other = new OtherChatUser(4);

            other.SendTo(Me, new LocationRequestData { SenderUserId = 4 });
            other.Exchange();

            var response = other.Last<LocationResponseData>();
            Assert.Equal((402, 7), (response.CurrentRoomId, response.CurrentAreaIndex));
        }

        [Fact]
        public void AnotherSessionOfMyUserIsAnsweredOnlyOnce()
        {
            Connect();
            // The twin shares user id 11, so it stands for a second session of the same user.
            var twin = new OtherChatUser(Me);
            // The twin gets a copy of what it sends itself; the replies carry other values.
            IEnumerable<DuplicateUsersData> Replies() => twin.Received.Select(r => r.data).OfType<DuplicateUsersData>()
                .Where(d => d.RandomValue != 5 && d.RandomValue != 6);

            twin.SendTo(Me, new DuplicateUsersData { RandomValue = 5, ServerTime = ServerService.GetServerTime() });
            twin.Exchange();
            // Only the first duplicate notice gets a reply; the second, sent later, gets none.
            Assert.Single(Replies());

            twin.SendTo(Me, new DuplicateUsersData { RandomValue = 6, ServerTime = ServerService.GetServerTime() });
            twin.Exchange();

            Assert.Single(Replies());
        }

        [Fact]
        public void MyOwnLocationRequestHandedBackToMeIsNotAnswered()
        {
            Connect();
            var other = new OtherChatUser(4);
            var answers = 0;
            // This handler counts location responses that reach the current user while the request
            // is in flight.
            System.Action<LocationResponseData> handler = _ => answers++;
            ChatService.DataEvents.AddHandler(handler);

            // The current user is the one asking here, so any answer would have to come from user
            // 4, not from this user's own handlers.
            ChatService.SendHiddenPrivate(4, LocationRequestData.Instance);
            other.Exchange();
            ChatService.DataEvents.RemoveHandler(handler);

            // The request did reach user 4, yet the count stays 0: the current user did not answer
            // its own request.
            Assert.NotNull(other.Last<LocationRequestData>());
            Assert.Equal(0, answers);
        }
    }
}
