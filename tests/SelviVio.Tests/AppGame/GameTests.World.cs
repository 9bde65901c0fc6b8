/*
 * Tests of the shared world run against the simulated game host and its GameScene fixture. They
 * cover connecting, characters joining and leaving, movement and the camera, the map and location
 * sharing, chat channels and sanctions, badges and triggers, click-to-walk, bots, the admin panels
 * and the stage. _scene supplies the measured connecting time and the start position. Find and
 * Shown locate UI, Get reads private fields, and GiveRoles grants admin role bits. Tests that
 * change roles, position, culture or the mouse put them back at the end, mostly outside any
 * finally block. Hold presses a key for a number of frames and then lets more frames pass.
 */
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Player;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Photon.Pun;
using RenderHeads.Media.AVProVideo;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Culling;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Components.My;
using SelviVio.App.Modules.Character.Components.Other;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Modules.World;
using SelviVio.App.Modules.World.Components;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Modules.World.Model.DataHolders;
using SelviVio.App.Screens.Game.Admin;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Chat.Components;
using SelviVio.App.Screens.Game.Chat.Subviews;
using SelviVio.App.Screens.Game.Connecting;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Eye;
using SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.App.Screens.Game.Popups.Game.Map;
using SelviVio.App.Screens.Game.Popups.Game.Map.Items;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Constants;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Core.Systems.Triggering.Components;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Data;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.App.Systems.Gameplay.Entities;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void ConnectingTakesItsFixedTimeThenTheGameScreensOpenAtTheStartLocation()
        {
            // _scene measured about 12 seconds of connecting, with a tolerance of 0.1 seconds each
            // way.
            Assert.InRange(_scene.ConnectingSeconds, 11.9f, 12.1f);
            Assert.False(Shown<ConnectingScreen>());
            Assert.False(Shown<LoadingPopupSubview>());
            Assert.True(Shown<ChatScreen>() && Shown<AdminScreen>());

            // The app version asserted here must match the Photon settings exactly, and the joined
            // room is named "1".
            Assert.Equal("3.54.2_1001", PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion);
            Assert.True(ChatService.CanChat);
            Assert.Equal("1", PhotonNetwork.CurrentRoom.Name);
            Assert.True(CullingModule.IsOcclusionActive);
            // The start position lies within 10 m of the origin on both x and z.
            Assert.InRange(_scene.StartPosition.x, -10f, 10f);
            Assert.InRange(_scene.StartPosition.z, -10f, 10f);
        }

        /// <summary>
        /// Checks how characters are bound: mine to the room join, others to their pings, and
        /// removal on exit or on silence.
        /// </summary>
        [Fact]
        public void MyCharacterIsBoundOnTheRoomJoinAndOthersComeWithTheirPingsAndGoOnExit()
        {
            var me = CharacterModule.GetMyLocalCharacter();
            Assert.Equal(Me, me.UserId);
            Assert.True(me.PhotonView.IsMine);
            // My character's transform is the parent of the transform of the
            // NetworkCharacterEntity that holds my PhotonView.
            Assert.Same(me.transform, me.PhotonView.GetComponentInParent<NetworkCharacterEntity>(true).transform.parent);

            var bo = new OtherAttendee(601);
            bo.Ping("Bo Park");
            // A ping is enough to create the other user's character.
            var other = CharacterModule.GetOtherLocalCharacter(601);
            Assert.Equal(601, other.UserId);

            bo.Exit();
            Host.Frame();
            Assert.Null(CharacterModule.GetOtherLocalCharacter(601));
            // Assert.Null sees only a null reference. This second check uses Unity's overloaded ==
            // on the kept reference, which is true once the object is destroyed.
            Assert.True(other == null);

            // One not heard from again is dropped when a ping interval and five seconds have passed.
            new OtherAttendee(612).Ping("Jo Dunn");
            // After 720 frames the silent user is still present, and within 60 more frames the
            // character must be gone.
            Host.Frames(24 * 30);
            Assert.NotNull(CharacterModule.GetOtherLocalCharacter(612));
            Assert.True(Host.FramesUntil(() => CharacterModule.GetOtherLocalCharacter(612) == null, 60));
        }

        /// <summary>
        /// Checks that W walks me forward and D turns me, that the camera sits at its mode's
        /// anchor, and that my pose is serialised.
        /// </summary>
        [Fact]
        public void KeysWalkAndTurnMyCharacterWhoseCameraFollowsAndWhosePoseIsSent()
        {
            var me = CharacterModule.GetMyLocalCharacter().transform;
            var start = me.position;
            var forward = me.forward;
            Hold(KeyCode.W, 30);
            var walked = me.position - start;
            // Holding W for 30 frames must move me between 0.5 and 5 m, within one degree of the
            // starting forward direction.
            Assert.InRange(walked.magnitude, 0.5f, 5f);
            Assert.InRange(Vector3.Angle(forward, walked), 0f, 1f);

            var yaw = me.eulerAngles.y;
            Hold(KeyCode.D, 30);
            // DeltaAngle takes the wrap at 360 into account, so a yaw change from 350 to 10 counts
            // as 20 degrees.
            Assert.InRange(Mathf.DeltaAngle(yaw, me.eulerAngles.y), 5f, 180f);

            // The camera anchor, in my local space, is behind and above me in third person and at
            // head height slightly ahead otherwise. The watcher camera must sit within 1 cm of it.
            var anchor = CamerasModule.CurrentMode == CameraMode.ThirdPerson ? new Vector3(0, 1.5f, -2f) : new Vector3(0, 1.65f, 0.4f);
            Assert.True((me.TransformPoint(anchor) - CamerasModule.GetCameraData(CameraKind.Watcher)._transform.position).magnitude < 0.01f);
            Host.Frames(3);
            // After 3 frames, my current position must appear among the PhotonView's last
            // serialised values.
            Assert.Contains(me.position, CharacterModule.GetMyLocalCharacter().PhotonView.LastSerialized);
        }

        /// <summary>
        /// L opens the map with one item for each location, and picking location 2 closes the map
        /// and teleports me there.
        /// </summary>
        [Fact]
        public void TheMapKeyShowsTheLocationsAndAPickedOneTeleportsMeIntoIt()
        {
            Press(KeyCode.L);
            Assert.True(Shown<MapPopupSubview>());
            // The ids are sorted because FindObjectsOfType returns objects in no set order.
            Assert.Equal(new[] { 1, 2, 3 }, Object.FindObjectsOfType<MapItem>().Select(m => m._locationId).OrderBy(i => i));

            var garden = Object.FindObjectsOfType<MapItem>().Single(m => m._locationId == 2);
            ((Button)garden.Get("_button")).onClick.Invoke();
            Host.Frame();
            Assert.False(Shown<MapPopupSubview>());
            var position = CharacterModule.GetMyLocalCharacter().Position;
            // Location 2 is checked to lie between 12 and 18 on both x and z.
            Assert.InRange(position.x, 12f, 18f);
            Assert.InRange(position.z, 12f, 18f);
        }

        /// <summary>
        /// Checks that a shared location's button asks its sender again and takes me to the answer,
        /// not to the place the message recorded.
        /// </summary>
        [Fact]
        public void ALocationSharedInChatTakesMeWhereItsSenderSaysItStandsWhenAsked()
        {
            // Starts me at a known place, so the final room and area check shows a real move.
            CharacterModule.TeleportMe(1, 1);
            // The message is sent while the sender is in area 2.
            var jo = new OtherAttendee(614) { AreaIndex = 2 };
            jo.Ping("Jo Park");
            jo.ShareLocation();
            // Jo walks on before I ask: the answer, not the message, gives the place.
            jo.AreaIndex = 4;
            Press(KeyCode.C);
            // The last message item from user 614 is the shared location.
            var item = Object.FindObjectsOfType<MessageItem>().Last(i => (int)i.Get("_userId") == 614);
            ((Button)item.Get("_buttonLocation")).onClick.Invoke();
            // The chat echoes my request to me too; only Jo answers it.
            Host.Frames(3);
            Assert.True(Shown<LoadingPopupSubview>());
            // KeepUp runs on every polled frame so the sender can answer my request; loading must
            // finish within 80 frames.
            Assert.True(Host.FramesUntil(() => { jo.KeepUp(); return !Shown<LoadingPopupSubview>(); }, 80));
            Host.Frame();
            Assert.Equal((1, 4), (NavigationModule.RoomId, NavigationModule.AreaIndex));
            Press(KeyCode.C);
            jo.Exit();
        }

        /// <summary>
        /// A message from a user on the sanctions list must not raise a notification toast.
        /// </summary>
        [Fact]
        public void ASanctionedUsersMessageShowsNoToast()
        {
            var jo = new OtherAttendee(616);
            jo.Ping("Jo Park");
            // The sanctions apply to user 616 only and are tagged with Version 5000.
            SharedModel.Handle(new SanctionsData { UserIds = new[] { 616 }, Version = 5000 });
            jo.Say("spam");
            Host.Frames(3);
            Assert.DoesNotContain(Object.FindObjectsOfType<NotificationItem>(), i => i.gameObject.activeInHierarchy);
            // A later update with a higher Version and an empty list lifts the sanction before the
            // user leaves.
            SharedModel.Handle(new SanctionsData { UserIds = new int[0], Version = 5001 });
            jo.Exit();
        }

        /// <summary>
        /// Checks that the channels list counts messages that arrived on the Global channel while
        /// another channel was open.
        /// </summary>
        [Fact]
        public void TheChannelsListShowsWhatCameOnAChannelWhileTheListWasHidden()
        {
            var jo = new OtherAttendee(615);
            jo.Ping("Jo Park");
            Press(KeyCode.C);
            var messages = Find<MessagesSubview>();
            ((Button)messages.Get("_buttonChannels")).onClick.Invoke();
            Host.Frames(3);
            var items = Object.FindObjectsOfType<ChannelItem>();
            ((Button)items.First(i => i.VisibleChannel.ShownName != "Global").Get("_buttonItem")).onClick.Invoke();
            Host.Frames(3);
            jo.Say("Unread one");
            Host.Frames(3);
            ((Button)messages.Get("_buttonChannels")).onClick.Invoke();
            Host.Frames(3);
            var global = Object.FindObjectsOfType<ChannelItem>().Single(i => i.VisibleChannel.ShownName == "Global");
            // The Global item's unread counter reads "1" for the one message sent meanwhile.
            Assert.Equal("1", ((TMPro.TMP_Text)global.Get("_textNotificationsValue")).text);
            ((Button)global.Get("_buttonItem")).onClick.Invoke();
            Host.Frames(3);
            Press(KeyCode.C);
            jo.Exit();
        }

        /// <summary>
        /// A user's badge shows only within ten metres of me, and only while badges are enabled.
        /// </summary>
        [Fact]
        public void ABadgeShowsAboveAUserWithinTenMetresOfMeWhileBadgesAreOn()
        {
            var di = new OtherAttendee(604);
            di.Ping("Di Ross");
            var badge = CharacterModule.GetOtherLocalCharacter(604).GetComponentInChildren<BadgePerformer>();
            var view = (GameObject)badge.Get("_gameObjectBadge");
            // My own camera, which badges measure from, is the one I hold.
            var me = CharacterModule.GetMyLocalCharacter().transform;
            var start = me.position;

            // 8 m away is inside the ten-metre range, so the badge shows with the user's pinged
            // name.
            me.position = view.transform.position + Vector3.back * 8;
            Host.Frame();
            Assert.True(view.activeSelf);
            Assert.Equal("Di Ross", ((TMP_Text)badge.Get("_textName")).text);

            // 12 m away is outside the range, so the badge and its name are hidden.
            me.position = view.transform.position + Vector3.back * 12;
            Host.Frame();
            Assert.False(view.activeSelf);
            Assert.False(((TMP_Text)badge.Get("_textName")).gameObject.activeInHierarchy);

            me.position = view.transform.position;
            // With badges disabled, the badge stays hidden even at zero distance. The setting and
            // my position are restored afterwards.
            LocalModel.GetOrInit<GameSettingsData>().AreBadgesEnabled = false;
            Host.Frame();
            Assert.False(view.activeSelf);
            LocalModel.GetOrInit<GameSettingsData>().AreBadgesEnabled = true;
            me.position = start;
            di.Exit();
        }

        /// <summary>
        /// Checks that a gate trigger moves me to its location, and that E beside a user opens
        /// their panel, but only after a few frames.
        /// </summary>
        [Fact]
        public void AGateWhereIStandSendsMeToItsLocationAndEByAUserOpensTheirPanel()
        {
            var me = CharacterModule.GetMyLocalCharacter().transform;
            me.position = GameObject.Find("GardenGate").transform.position;
            // The gate must carry me past 11 on both x and z within 5 frames.
            Assert.True(Host.FramesUntil(() => me.position.x > 11f && me.position.z > 11f, 5));

            var ida = new OtherAttendee(611);
            ida.Ping("Ida Bell");
            me.position = CharacterModule.GetOtherLocalCharacter(611).Position;
            // E right on arriving at the spot is not yet taken; with nothing else listening to the
            // user's actions, E goes by without an error.
            Assert.Empty(Errors(() => Press(KeyCode.E)));
            Assert.False(Shown<OtherUserTopSubview>());
            Host.Frames(3);
            // After 3 frames at the spot, E opens the panel with that user's name.
            Press(KeyCode.E);
            Assert.Equal("Ida Bell", ((TMP_Text)Find<OtherUserTopSubview>().Get("_textName")).text);
            Assert.True(Shown<OtherUserTopSubview>());
            ida.Exit();
        }

        /// <summary>
        /// Checks that a floor click sends my character's NavMeshAgent to the clicked point and
        /// that it stops there.
        /// </summary>
        [Fact]
        public void AClickOnTheFloorWalksMeToThePointClicked()
        {
            var me = CharacterModule.GetMyLocalCharacter();
            // The target lies 4 m ahead of me and 1 m to my right.
            var target = me.Position + me.transform.forward * 4 + me.transform.right;
            // The main camera views from the watcher's place.
            var main = CamerasModule.GetCameraData(CameraKind.Main)._camera;
            var rest = Input.mousePosition;
            // The pointer is placed on the target's screen projection. The 5 frames let it
            // register before the click.
            Input.mousePosition = main.WorldToScreenPoint(target);
            Host.Frames(5);
            Press(KeyCode.Mouse0);
            // The agent stops within 0.3 m of the point.
            Assert.True(Host.FramesUntil(() => !me.GetComponent<NavMeshAgent>().enabled, 90));
            Assert.InRange((me.Position - target).magnitude, 0.2f, 0.3f);
            // Restores the pointer for later tests.
            Input.mousePosition = rest;
        }

        /// <summary>
        /// Checks that the third-person camera is pulled in to a wall directly behind me.
        /// </summary>
        [Fact]
        public void AWallBehindMePullsTheThirdPersonCameraToIt()
        {
            // I stand a metre in front of the hall's north wall, my back to it.
            var me = CharacterModule.GetMyLocalCharacter().transform;
            var wall = GameObject.Find("HallNorthWall").GetComponent<BoxCollider>();
            var rotation = me.rotation;
            // Places me 1 m south of the wall's south face, facing -z, so the wall is directly
            // behind me.
            me.SetPositionAndRotation(new Vector3(0, 0, wall.transform.position.z - wall.size.z / 2 - 1), Quaternion.LookRotation(Vector3.back));
            Host.Frames(2);
            Assert.Equal(CameraMode.ThirdPerson, CamerasModule.CurrentMode);
            var camera = CamerasModule.GetCameraData(CameraKind.Watcher)._transform.position;
            // The camera sits 1 m behind the head point instead of the 2 m of the free anchor,
            // which shows the pull.
            Assert.True((me.TransformPoint(0, 1.5f, -1f) - camera).magnitude < 0.01f);
            // Puts my position and rotation back for later tests.
            me.SetPositionAndRotation(_scene.StartPosition, rotation);
        }

        /// <summary>
        /// Checks that bots exist only while their container is active, that they walk, and that
        /// they stay inside their area.
        /// </summary>
        [Fact]
        public void AWalkingCrowdComesWithItsContainerWalksItsAreaAndGoesWithIt()
        {
            var crowd = Find<BotsContainerEntity>();
            // One frame after the container is deactivated, no BotPerformer remains.
            crowd.gameObject.SetActive(false);
            Host.Frame();
            Assert.Empty(Object.FindObjectsOfType<BotPerformer>());

            crowd.gameObject.SetActive(true);
            // Reactivating the container creates three bots at once, before any frame runs.
            var bots = Object.FindObjectsOfType<BotPerformer>();
            Assert.Equal(3, bots.Length);
            Assert.All(bots, b => Assert.StartsWith("Avatar", b.name));
            var starts = bots.Select(b => b.transform.position).ToArray();

            Host.Frames(30);
            // Within 30 frames at least one bot has left its starting point.
            Assert.Contains(bots, b => !starts.Contains(b.transform.position));
            // Every bot stays within 3 m of the point (0, -6) on x and z.
            Assert.All(bots, b => Assert.True(Mathf.Abs(b.transform.position.x) <= 3 && Mathf.Abs(b.transform.position.z + 6) <= 3));
            // Each avatar shows the one body of its distance from the main camera.
            Assert.All(bots, b => Assert.Single(b.GetComponentsInChildren<SkinnedMeshRenderer>(), r => r.name.StartsWith("Body") && !r.forceRenderingOff));
        }

        /// <summary>
        /// Checks the initial shared world state, then uses admin panels to switch an object,
        /// change the sky hour and set the video stream URLs.
        /// </summary>
        [Fact]
        public void TheSharedWorldStateShowsItsObjectsAndSkyAndAnAdminsPanelsChangeThem()
        {
            // Passing true includes inactive holders, so objects that start hidden can be found by
            // name.
            var objects = Object.FindObjectsOfType<SpecialObjectHolder>(true).ToDictionary(h => h.name, h => h.gameObject);
            var night = (Light)Find<DayNightPerformer>().Get("_lightNight");
            Assert.True(objects["Banner"].activeSelf);
            Assert.False(objects["Fountain"].activeSelf);
            Assert.False(night.enabled);
            // The main camera renders each frame: the pavilion's zone, which nothing drew, reads as hidden.
            Assert.False(GameObject.Find("GardenPavilion").GetComponent<MeshRenderer>().enabled);

            // Each role is one bit shifted into a long, and the shifted bits are combined with
            // bitwise OR.
            GiveRoles(1L << PlayerRoleIds.SpecialObjectsAdmin | 1L << PlayerRoleIds.WeatherAdmin | 1L << PlayerRoleIds.VideoStreamsAdmin);
            CharacterModule.TeleportMe(1);
            Press(KeyCode.O);
            ((Button)Find<SpecialObjectsSubview>().Get("_buttonToActivateSubview")).onClick.Invoke();
            Run("on SpecialObjectItem#2._toggle");
            Assert.True(Host.FramesUntil(() => objects["Fountain"].activeSelf, 10));
            Run("off SpecialObjectItem#2._toggle");
            Assert.True(Host.FramesUntil(() => !objects["Fountain"].activeSelf, 10));

            Run("click SpecialObjectsSubview._buttonBackground");
            ((Button)Find<WeatherSubview>().Get("_buttonToActivateSubview")).onClick.Invoke();
            // Hour 22, sent with a speed of 0, must turn the night light on, and hour 12 must turn
            // it off again.
            Run("type WeatherSubview._inputFieldStartHour 22");
            Run("type WeatherSubview._inputFieldSpeed 0");
            Run("click WeatherSubview._buttonSend");
            Assert.True(Host.FramesUntil(() => night.enabled, 10));
            Run("type WeatherSubview._inputFieldStartHour 12");
            Run("click WeatherSubview._buttonSend");
            Assert.True(Host.FramesUntil(() => !night.enabled, 10));

            Run("click WeatherSubview._buttonBackground");
            ((Button)Find<VideoStreamsSubview>().Get("_buttonToActivateSubview")).onClick.Invoke();
            var player = Find<VideoStreamPerformer>().GetComponentInChildren<MediaPlayer>();
            // Sends new main and alternative URLs for stream 1; the player's path must move to one
            // of them within 90 frames.
            Run("type VideoStreamItem#1._inputFieldUrl https://video.example/keynote.m3u8");
            Run("type VideoStreamItem#1._inputFieldUrlTranslated https://video.example/keynote-low.m3u8");
            Run("click VideoStreamsSubview._buttonSend");
            // O switches the screens to the alternative stream, so it depends on how often O was pressed.
            Assert.True(Host.FramesUntil(() => player.MediaPath.Path.StartsWith("https://video.example/keynote"), 90));
            // Sends the previous hall URLs back and clears the roles, so later tests see the
            // original world.
            Run("type VideoStreamItem#1._inputFieldUrl https://video.example/hall.m3u8");
            Run("type VideoStreamItem#1._inputFieldUrlTranslated https://video.example/hall-low.m3u8");
            Run("click VideoStreamsSubview._buttonSend");
            GiveRoles(0);
        }

        /// <summary>
        /// Checks the sky at an hour past the dawn fade against the sky at noon.
        /// </summary>
        [Fact]
        public void AnHourSetPastADawnFadeShowsTheFullDaySky()
        {
            GiveRoles(1L << PlayerRoleIds.WeatherAdmin);
            Press(KeyCode.O);
            ((Button)Find<WeatherSubview>().Get("_buttonToActivateSubview")).onClick.Invoke();
            Run("type WeatherSubview._inputFieldSpeed 0");
            Run("type WeatherSubview._inputFieldStartHour 8.5");
            Run("click WeatherSubview._buttonSend");
            // At hour 8.5 the skybox blue must drop below 0.9.
            Assert.True(Host.FramesUntil(() => RenderSettings.skybox.color.b < 0.9f, 10));
            Run("type WeatherSubview._inputFieldStartHour 12");
            Run("click WeatherSubview._buttonSend");
            // At hour 12 the skybox must equal the colour (0.5, 0.7, 1) exactly.
            Assert.True(Host.FramesUntil(() => RenderSettings.skybox.color == new Color(0.5f, 0.7f, 1f), 10));
            Run("click WeatherSubview._buttonBackground");
            GiveRoles(0);
        }

        /// <summary>
        /// Under a comma decimal culture, resending the video streams unchanged must keep their
        /// volume and offset.
        /// </summary>
        [Fact]
        public void UnderACommaDecimalCultureTheVideoStreamsPanelSendsTheStoredVolumeAndOffsetsUnchanged()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so 0.5 prints as "0,5". The finally block
            // restores the previous culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var channel = ChannelsUtil.GetServerSharedChannelName(2);
                // A second chat user on the shared channel publishes the world data and reads what
                // the game sends back.
                var admin = new OtherChatUser(605, channel);
                admin.Publish(channel, new VideoStreamsData
                {
                    Version = WorldModule.VideoStreams.Version + 1,
                    VideoStreams = new List<VideoStreamData>
                    {
                        new VideoStreamData
                        {
                            // The stored values that must survive the round trip are Volume 0.5
                            // and OffsetY -5.3.
                            VideoId = 1, DirectUrl = "https://video.example/hall.m3u8", Volume = 0.5f,
                            ChromakeyShaderData = new ChromakeyShaderData { OffsetY = -5.3f },
                        },
                    },
                });
                // The version is one above the current one. Exchange delivers the data to the
                // game.
                admin.Exchange();
                GiveRoles(1L << PlayerRoleIds.VideoStreamsAdmin);
                Press(KeyCode.O);
                ((Button)Find<VideoStreamsSubview>().Get("_buttonToActivateSubview")).onClick.Invoke();
                // Sends the panel as loaded, with no edits, so any change in the values comes from
                // parsing.
                Run("click VideoStreamsSubview._buttonSend");
                admin.Exchange();
                var sent = admin.Last<VideoStreamsData>().VideoStreams.Single();
                Assert.Equal((0.5f, -5.3f), (sent.Volume, sent.ChromakeyShaderData.OffsetY));
                Run("click VideoStreamsSubview._buttonBackground");
                GiveRoles(0);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OnTheStageOnlySpeakersAreHeardTheQuestionsGoAndEShowsTheHallThroughTheEye()
        {
            var question = ((Button)Find<GameplayScreen>().Get("_buttonQuestion")).gameObject;
            Assert.True(question.activeSelf);

            CharacterModule.TeleportMe(3);
            // Teleporting to location 3 must join the voice room "1" within 30 frames.
            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName == "1", 30));
            var set = GameObject.Find("StageSet").GetComponent<MeshFilter>();
            // The stage set's mesh, named "Stage", must load within 5 frames.
            Assert.True(Host.FramesUntil(() => set.sharedMesh != null, 5));
            Assert.Equal("Stage", set.sharedMesh.name);
            Assert.False(VoiceService.IsNotSilentSendGroup);
            Assert.False(question.activeSelf);
            Host.Frames(3);
            // E takes the eye, not the floor that the pointer is on; its panel shows, and Escape
            // returns to the default view.
            var rest = Input.mousePosition;
            // The pointer is put at the bottom centre of the screen, where it is over the floor.
            Input.mousePosition = new Vector3(Screen.width / 2f, 0);
            Host.Frame();
            Press(KeyCode.E);
            Input.mousePosition = rest;
            Assert.Equal(CameraMode.Eye, CamerasModule.CurrentMode);
            Assert.True(Shown<EyeMiddleSubview>());
            Press(KeyCode.Escape);
            Assert.False(Shown<EyeMiddleSubview>());
            Assert.Equal(CamerasModule.DefaultMode, CamerasModule.CurrentMode);
            // After Escape, character spinning is available again.
            Assert.True(InputModule.CanSpinCharacter);

            CharacterModule.TeleportMe(1);
            // Leaving for location 1 must leave the voice room and bring the question button back.
            // The stage set is deactivated and its mesh released.
            Assert.True(Host.FramesUntil(() => !VoiceService.IsInRoom && question.activeSelf, 30));
            Assert.False(set.gameObject.activeSelf);
            Assert.Null(set.sharedMesh);
        }

        /// <summary>
        /// After a teleport, my avatar's near "Body" renderer must still draw, and the test returns
        /// me to location 1.
        /// </summary>
        [Fact]
        public void MyAvatarShowsItsNearBodyWhereverItGoes()
        {
            var body = CharacterModule.GetMyLocalCharacter().GetComponentsInChildren<SkinnedMeshRenderer>().First(r => r.name == "Body");
            CharacterModule.TeleportMe(2);
            Host.Frames(3);
            Assert.False(body.forceRenderingOff);
            CharacterModule.TeleportMe(1);
            Host.Frames(3);
        }

        /// <summary>
        /// Presses the key, holds it for the given number of frames, releases it, and then runs 30
        /// more frames before callers read the result.
        /// </summary>
        private static void Hold(KeyCode key, int frames)
        {
            Input.PressKey(key);
            Host.Frames(frames);
            Input.ReleaseKey(key);
            Host.Frames(30);
        }
    }
}
