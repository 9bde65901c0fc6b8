/*
 * Builds VoiceService with a Recorder, a VoiceConnection and a WebRtcAudioDsp on its object, wires
 * them into its private fields and runs Init. The tests then check how voice zones, player roles
 * and sanctions change three things: the voice room joined, the recorder's interest group and its
 * transmit state. Zones are built per room through Scenes.VoiceZone, and the character is moved
 * through the rooms built by NavigationTests, so joining and leaving follow the current room area.
 * Role and sanction data go straight into the models with Handle, and the recorder is checked
 * right after that call returns.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Voice.Unity;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Services.Voice.Components;
using SelviVio.Core.Services.Voice.Model.Enumerations;
using SelviVio.Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Core.CoreWorld;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// VoiceService over the Photon Voice stand-in, and the voice zones that join and leave it.
    /// </summary>
    public class VoiceTests
    {
        /// <summary>
        /// The local user's id. Sanctions and role data aimed at this id change the recorder.
        /// </summary>
        private const int Me = 41;
        private readonly Recorder _recorder;
        private readonly VoiceConnection _connection;

        public VoiceTests()
        {
            World.Clear();
            Boot();
            UsersModel.PrepareCurrent(Me, 0);
            UsersModel.ResetData();
            SharedModel.ResetData();
            Recorder recorder = null;
            VoiceConnection connection = null;
            // The components are captured in locals inside Host.Build and kept in fields after
            // Init, so the tests can read the recorder and the connection.
            Host.Build(() =>
            {
                var service = World.Add<VoiceService>();
                recorder = World.Add<Recorder>(service.gameObject);
                connection = World.Add<VoiceConnection>(service.gameObject);
                service.Set("_gameObjectVoicePure", recorder.gameObject)
                    .Set("_voiceConnection", connection)
                    .Set("_webRtcAudio", World.Add<WebRtcAudioDsp>(service.gameObject));
            });
            VoiceService.Init(new VoiceService.PlatformSpecificValues());
            _recorder = recorder;
            _connection = connection;
        }

        /// <summary>
        /// The voice room is named after the zone id, so zone 7450 gives the room "7450".
        /// </summary>
        private static void BuildZone(int zoneId, VoiceZoneMode mode, int roomId) =>
            Host.Build(() => Scenes.VoiceZone(null, zoneId, mode, roomId));

        /// <summary>
        /// Sorted for a stable comparison. The client's groups can repeat, which is why one test
        /// applies Distinct.
        /// </summary>
        private IEnumerable<byte> InterestGroups => _connection.Client.InterestGroups.OrderBy(g => g);

        [Fact]
        public void EnteringAZoneRoomJoinsItsVoiceRoomTalkingToTheAreaAndLeavingTheRoomLeavesIt()
        {
            BuildZone(7450, VoiceZoneMode.SpeakersAndNearby, 450);
            var character = NavigationTests.BuildRoomsAndCharacter(450, new Vector3(-15, 0, 0));

            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName == "7450", 10));
            Assert.True(VoiceService.IsInVoiceZone);
            Assert.False(VoiceService.IsInVoiceChat);
            Assert.Equal("7450", UsersModel.CurrentVoiceChatData.VoiceChatName);

            // At x = -5 the character is in area 2, which becomes the recorder's group. The client
            // listens to groups 0, 1 and 2.
            character.position = new Vector3(-5, 0, 0);
            Host.Frame();
            Assert.Equal(2, _recorder.InterestGroup);
            Assert.Equal(new byte[] { 0, 1, 2 }, InterestGroups.Distinct());

            character.position = new Vector3(5, 0, 0);
            // Crossing into the next room at x = 5 leaves the zone and the voice room within ten
            // frames.
            Assert.True(Host.FramesUntil(() => UsersModel.CurrentVoiceChatData.VoiceChatName == string.Empty, 10));
            Assert.False(VoiceService.IsInRoom);
            Assert.False(VoiceService.IsInVoiceZone);
        }

        [Fact]
        public void AListenerInASpeakersZoneSendsToTheSilentGroupUntilGivenAGlobalVoiceRole()
        {
            BuildZone(7460, VoiceZoneMode.Speakers, 460);
            NavigationTests.BuildRoomsAndCharacter(460, new Vector3(-15, 0, 0));
            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName == "7460", 10));
            // In a Speakers zone, a user without the role sends to group 255, which the service
            // reports as not a non-silent group. The user listens to group 0 only.
            Assert.Equal(255, _recorder.InterestGroup);
            Assert.False(VoiceService.IsNotSilentSendGroup);
            Assert.Equal(new byte[] { 0 }, InterestGroups);

            // Version int.MaxValue makes this role data win over any stored data. The mask bit
            // moves sending to group 0, and listening stays on group 0.
            UsersModel.Handle(new PlayerRoleData { UserId = Me, Mask = 1L << 9, Version = int.MaxValue });

            Assert.Equal(0, _recorder.InterestGroup);
            Assert.Equal(new byte[] { 0 }, InterestGroups);
        }

        [Fact]
        public void InASpeakersAndNearbyZoneLosingAGlobalVoiceRoleSendsToTheAreaAgain()
        {
            BuildZone(7470, VoiceZoneMode.SpeakersAndNearby, 470);
            var character = NavigationTests.BuildRoomsAndCharacter(470, new Vector3(-15, 0, 0));
            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName == "7470", 10));
            character.position = new Vector3(-5, 0, 0);
            Host.Frame();
            var areaGroup = _recorder.InterestGroup;
            Assert.NotEqual(0, areaGroup);

            // The versions rise from MaxValue - 1 to MaxValue, so the later update, which clears
            // the mask, is accepted after this one.
            UsersModel.Handle(new PlayerRoleData { UserId = Me, Mask = 1L << 9, Version = int.MaxValue - 1 });
            Assert.Equal(0, _recorder.InterestGroup);

            UsersModel.Handle(new PlayerRoleData { UserId = Me, Mask = 0, Version = int.MaxValue });
            // With the mask cleared, sending returns to the area group captured before the role
            // was given.
            Assert.Equal(areaGroup, _recorder.InterestGroup);
        }

        [Fact]
        public void SanctionsMuteTheRecorderUntilTheyAreLifted()
        {
            VoiceService.ChangeTransmitState(true);
            Assert.True(_recorder.TransmitEnabled);

            // Me is among the sanctioned ids, so transmission is switched off while WantTransmit
            // keeps the user's choice. Version 2 drops Me, and transmission comes back on.
            SharedModel.Handle(new SanctionsData { UserIds = new[] { 5, Me }, Version = 1 });
            Assert.False(_recorder.TransmitEnabled);
            Assert.True(VoiceService.WantTransmit);

            SharedModel.Handle(new SanctionsData { UserIds = new[] { 5 }, Version = 2 });
            Assert.True(_recorder.TransmitEnabled);
        }
    }
}
