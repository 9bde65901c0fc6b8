/*
 * Drives NetworkService through a connected Photon client and checks three things: room joins, the
 * user's data spreading through player properties, and interest groups. It also checks that moving
 * the character between rooms switches the Photon room. The constructor resets the world, the chat
 * hub and both models, builds the service, then disconnects and reconnects, so each test starts
 * connected and outside any room. Tests advance time with Host frames and poll with FramesUntil,
 * so each assertion depends on the frame budget it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChatServer;
using Photon.Pun;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Data;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Core.CoreWorld;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// NetworkService over the Photon stand-in, alone in its rooms, and the room switch that
    /// CommunicationSystem makes of the navigation's room changes.
    /// </summary>
    public class NetworkTests
    {
        /// <summary>
        /// The local user's id. The tests expect it back as the Photon UserId and as the only
        /// player reported on a join.
        /// </summary>
        private const int Me = 31;

        public NetworkTests()
        {
            World.Clear();
            Boot();
            ChatHub.ResetAll();
            UsersModel.PrepareCurrent(Me, 0);
            UsersModel.ResetData();
            SharedModel.PrepareEventWith(new StartEventData { _eventId = 89 });
            SharedModel.ResetData();
            Host.Build(() => World.Add<NetworkService>());
            // Disconnecting first, then waiting two frames, makes Connect start a fresh connection
            // whatever the previous test left behind. If readiness takes more than five frames,
            // the assertion fails the constructor.
            PhotonNetwork.Disconnect();
            Host.Frames(2);
            NetworkService.Connect();
            Assert.True(Host.FramesUntil(() => PhotonNetwork.IsConnectedAndReady, 5));
        }

        /// <summary>
        /// Sorted so that comparisons with expected arrays do not depend on the order of the set.
        /// </summary>
        private static IEnumerable<byte> InterestGroups => PhotonNetwork.NetworkingClient.InterestGroups.OrderBy(g => g);

        [Fact]
        public void JoiningARoomReportsItsPlayersAndMyDataSpreadsThroughMyPlayerProperties()
        {
            (int room, List<int> players) joined = default;
            // Only the last join is kept. ToList takes a snapshot of the players as they were at
            // that call.
            Action<int, List<int>> onJoined = (room, players) => joined = (room, players.ToList());
            var heard = new List<BadgeData>();
            Action<BadgeData> onBadge = heard.Add;
            NetworkService.OnRoomJoined += onJoined;
            NetworkService.DataEvents.AddHandler(onBadge);

            // The list {1, 2} is not what gets reported as players. The final assertions expect
            // only Me, and the join to 431 overwrites this one.
            NetworkService.HandleRoomChanged(430, new List<int> { 1, 2 });
            Assert.True(Host.FramesUntil(() => PhotonNetwork.InRoom, 5));
            UsersModel.PrepareCurrent("Net Ann", "Dev", "Acme", string.Empty);
            // With the room joined, sending the badge fires the data event once locally. It also
            // leaves the badge in the local player's custom properties, which are read back after
            // the room switch.
            CommunicationSystem.SendSessionUser(UsersModel.CurrentBadge);
            Host.Frames(2);
            Assert.Equal("Net Ann", Assert.Single(heard).Name);
            NetworkService.HandleRoomChanged(431, new List<int> { 3 });
            // Room names are the room ids written as text.
            Assert.True(Host.FramesUntil(() => PhotonNetwork.CurrentRoom?.Name == "431", 10));
            NetworkService.OnRoomJoined -= onJoined;
            NetworkService.DataEvents.RemoveHandler(onBadge);

            // These are checked after unsubscribing. joined holds the 431 join, and the only
            // player reported is the local user. The interest groups are exactly the second call's
            // list {3}, with nothing left over from {1, 2}.
            Assert.Equal(431, joined.room);
            Assert.Equal(new[] { Me }, joined.players);
            Assert.Equal(new byte[] { 3 }, InterestGroups);
            // The badge survives the room switch in the local player's properties under the key
            // ss1.
            Assert.Equal("Net Ann", ((BadgeData)SerializedData.Deserialize(PhotonNetwork.LocalPlayer.CustomProperties["ss1"])).Name);
            Assert.Equal(Me.ToString(), PhotonNetwork.LocalPlayer.UserId);
        }

        [Fact]
        public void ARoomChangeTakesTheUserIntoThatRoomAfterTheSwitchDelay()
        {
            // Builds the rooms with the character at x = -15, inside room 440. The navigation sets
            // the current room area on the next frame, but the Photon join comes only after the
            // switch delay.
            var character = NavigationTests.BuildRoomsAndCharacter(440, new Vector3(-15, 0, 0));

            Host.Frame();
            Assert.Equal(440, UsersModel.CurrentRoomArea.RoomId);
            // Twenty frames are still within the delay, so no room has been joined yet.
            Host.Frames(20);
            Assert.False(PhotonNetwork.InRoom);
            Assert.True(Host.FramesUntil(() => PhotonNetwork.CurrentRoom?.Name == "440", 20));
            // Once room 440 is joined, the interest groups are exactly {1, 2}.
            Assert.Equal(new byte[] { 1, 2 }, InterestGroups);

            // Moving to x = -5 changes the area but not the room. Three frames are enough for the
            // room-area data under ss5 to show area index 2 of room 440.
            character.position = new Vector3(-5, 0, 0);
            Host.Frames(3);
            var roomArea = (RoomAreaData)SerializedData.Deserialize(PhotonNetwork.LocalPlayer.CustomProperties["ss5"]);
            Assert.Equal((440, 2), (roomArea.RoomId, roomArea.AreaIndex));

            // Moving to x = 5 crosses into room 441. The room is joined within 60 frames, and the
            // user model's current room follows.
            character.position = new Vector3(5, 0, 0);
            Assert.True(Host.FramesUntil(() => PhotonNetwork.CurrentRoom?.Name == "441", 60));
            Assert.Equal(441, UsersModel.CurrentRoomArea.RoomId);
        }
    }
}
