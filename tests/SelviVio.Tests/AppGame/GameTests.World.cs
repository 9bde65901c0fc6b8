using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Culling;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Components.Other;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Game.Admin;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Connecting;
using SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.App.Screens.Game.Popups.Game.Map;
using SelviVio.App.Screens.Game.Popups.Game.Map.Items;
using SelviVio.App.Systems.Gameplay.Entities;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Triggering.Components;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Tests.AppGame.GameScene;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void ConnectingTakesItsFixedTimeThenTheGameScreensOpenAtTheStartLocation()
        {
            Assert.InRange(_scene.ConnectingSeconds, 11.9f, 12.1f);
            Assert.False(Shown<ConnectingScreen>());
            Assert.False(Shown<LoadingPopupSubview>());
            Assert.True(Shown<ChatScreen>() && Shown<AdminScreen>());

            Assert.Equal("3.54.2_1001", PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion);
            Assert.True(ChatService.CanChat);
            Assert.Equal("1", PhotonNetwork.CurrentRoom.Name);
            Assert.True(CullingModule.IsOcclusionActive);
            Assert.InRange(_scene.StartPosition.x, -10f, 10f);
            Assert.InRange(_scene.StartPosition.z, -10f, 10f);
        }

        [Fact]
        public void MyCharacterIsBoundOnTheRoomJoinAndOthersComeWithTheirPingsAndGoOnExit()
        {
            var me = CharacterModule.GetMyLocalCharacter();
            Assert.Equal(Me, me.UserId);
            Assert.True(me.PhotonView.IsMine);
            Assert.Same(me.transform, me.PhotonView.GetComponentInParent<NetworkCharacterEntity>(true).transform.parent);

            var bo = new OtherAttendee(601);
            bo.Ping("Bo Park");
            var other = CharacterModule.GetOtherLocalCharacter(601);
            Assert.Equal(601, other.UserId);

            bo.Exit();
            Host.Frame();
            Assert.Null(CharacterModule.GetOtherLocalCharacter(601));
            Assert.True(other == null);

            // One not heard from again is dropped when a ping interval and five seconds have passed.
            new OtherAttendee(612).Ping("Jo Dunn");
            Host.Frames(24 * 30);
            Assert.NotNull(CharacterModule.GetOtherLocalCharacter(612));
            Assert.True(Host.FramesUntil(() => CharacterModule.GetOtherLocalCharacter(612) == null, 60));
        }

        [Fact]
        public void KeysWalkAndTurnMyCharacterWhoseCameraFollowsAndWhosePoseIsSent()
        {
            var me = CharacterModule.GetMyLocalCharacter().transform;
            var start = me.position;
            var forward = me.forward;
            Hold(KeyCode.W, 30);
            var walked = me.position - start;
            Assert.InRange(walked.magnitude, 0.5f, 5f);
            Assert.InRange(Vector3.Angle(forward, walked), 0f, 1f);

            var yaw = me.eulerAngles.y;
            Hold(KeyCode.D, 30);
            Assert.InRange(Mathf.DeltaAngle(yaw, me.eulerAngles.y), 5f, 180f);

            var anchor = CamerasModule.CurrentMode == CameraMode.ThirdPerson ? new Vector3(0, 1.5f, -2f) : new Vector3(0, 1.65f, 0.4f);
            Assert.True((me.TransformPoint(anchor) - CamerasModule.GetCameraData(CameraKind.Watcher)._transform.position).magnitude < 0.01f);
            Host.Frames(3);
            Assert.Contains(me.position, CharacterModule.GetMyLocalCharacter().PhotonView.LastSerialized);
        }

        [Fact]
        public void TheMapKeyShowsTheLocationsAndAPickedOneTeleportsMeIntoIt()
        {
            Press(KeyCode.L);
            Assert.True(Shown<MapPopupSubview>());
            Assert.Equal(new[] { 1, 2 }, Object.FindObjectsOfType<MapItem>().Select(m => m._locationId).OrderBy(i => i));

            var garden = Object.FindObjectsOfType<MapItem>().Single(m => m._locationId == 2);
            ((Button)garden.Get("_button")).onClick.Invoke();
            Host.Frame();
            Assert.False(Shown<MapPopupSubview>());
            var position = CharacterModule.GetMyLocalCharacter().Position;
            Assert.InRange(position.x, 12f, 18f);
            Assert.InRange(position.z, 12f, 18f);
        }

        [Fact]
        public void ABadgeShowsAboveAUserWithinTenMetresOfMyCameraWhileBadgesAreOn()
        {
            var di = new OtherAttendee(604);
            di.Ping("Di Ross");
            var badge = CharacterModule.GetOtherLocalCharacter(604).GetComponentInChildren<BadgePerformer>();
            var view = (GameObject)badge.Get("_gameObjectBadge");
            var camera = CamerasModule.GetCameraData(CameraKind.My)._transform;

            camera.position = view.transform.position + Vector3.back * 9;
            Host.Frame();
            Assert.True(view.activeSelf);
            Assert.Equal("Di Ross", ((TMP_Text)badge.Get("_textName")).text);

            camera.position = view.transform.position + Vector3.back * 11;
            Host.Frame();
            Assert.False(view.activeSelf);

            camera.position = view.transform.position;
            LocalModel.GetOrInit<GameSettingsData>().AreBadgesEnabled = false;
            Host.Frame();
            Assert.False(view.activeSelf);
            LocalModel.GetOrInit<GameSettingsData>().AreBadgesEnabled = true;
            di.Exit();
        }

        [Fact]
        public void AGateWhereIStandSendsMeToItsLocationAndEByAUserOpensTheirPanel()
        {
            CharacterModule.TeleportMe(1);
            Host.Frame();
            var me = CharacterModule.GetMyLocalCharacter().transform;
            var gate = Trigger(me, TriggerKind.ManyAtOnce, go =>
            {
                go.AddComponent<TriggerCondition>().Set("_holder", go.GetComponent<TriggerHolder>());
                go.AddComponent<TeleportEntity>().Set("_locationId", 2);
            });
            Assert.True(Host.FramesUntil(() => me.position.x > 11f && me.position.z > 11f, 5));
            Object.Destroy(gate);

            var ida = new OtherAttendee(611);
            ida.Ping("Ida Bell");
            var initiator = Trigger(me, TriggerKind.UserAction, go =>
            {
                go.AddComponent<TriggerUserActionCondition>().Set("_holder", go.GetComponent<TriggerHolder>());
                go.AddComponent<InteractionInitiator>().Set("_userIdProvider", new UserIdProviderData { _mode = UserIdProviderData.Mode.UseProviderInParent });
            });
            initiator.transform.SetParent(CharacterModule.GetOtherLocalCharacter(611).transform);
            // E right on arriving at the spot is not yet taken; with nothing else listening to the
            // user's actions, E goes by without an error.
            Assert.Empty(Errors(() => Press(KeyCode.E)));
            Assert.False(Shown<OtherUserTopSubview>());
            Host.Frames(3);
            Press(KeyCode.E);
            Assert.Equal("Ida Bell", ((TMP_Text)Find<OtherUserTopSubview>().Get("_textName")).text);
            Assert.True(Shown<OtherUserTopSubview>());
            Object.Destroy(initiator);
            ida.Exit();
        }

        [Fact]
        public void AWalkingCrowdComesWithItsContainerWalksItsAreaAndGoesWithIt()
        {
            var area = new GameObject("Square").transform;
            area.position = new Vector3(0, 0, -6);
            area.localScale = new Vector3(6, 1, 6);
            BotsContainerEntity crowd = null;
            Host.Build(() =>
            {
                var features = new GameObject("Features");
                for (var i = 0; i < 2; i++)
                {
                    var feature = new GameObject("Feature").AddComponent<AutoDeactivateFeature>();
                    feature.transform.SetParent(features.transform);
                    feature.gameObject.SetActive(false);
                }
                crowd = new GameObject("Crowd").AddComponent<BotsContainerEntity>()
                    .Set("_gameObjectFeaturesPrefab", Host.MakePrefab(features))
                    .Set("_randomAreas", new List<Transform> { area })
                    .Set("_minNumBots", 3)
                    .Set("_maxNumBots", 3);
                var type = typeof(BotsContainerEntity).GetField("_type", BindingFlags.Instance | BindingFlags.NonPublic);
                type.SetValue(crowd, System.Enum.Parse(type.FieldType, "Walking"));
            });
            var bots = Object.FindObjectsOfType<BotPerformer>();
            Assert.Equal(3, bots.Length);
            Assert.All(bots, b => Assert.StartsWith("Avatar", b.name));
            var starts = bots.Select(b => b.transform.position).ToArray();

            Host.Frames(30);
            Assert.Contains(bots, b => !starts.Contains(b.transform.position));
            Assert.All(bots, b => Assert.True(Mathf.Abs(b.transform.position.x) <= 3 && Mathf.Abs(b.transform.position.z + 6) <= 3));

            crowd.gameObject.SetActive(false);
            Host.Frame();
            Assert.Empty(Object.FindObjectsOfType<BotPerformer>());
            Object.Destroy(crowd.gameObject);
            Object.Destroy(area.gameObject);
        }

        /// <summary>A world trigger whose zone is around me, with its handler, as the scene places them.</summary>
        private static GameObject Trigger(Transform me, TriggerKind kind, System.Action<GameObject> handler)
        {
            GameObject trigger = null;
            Host.Build(() =>
            {
                trigger = new GameObject("Trigger");
                trigger.AddComponent<TriggerHolder>()._data = new TriggerData
                {
                    _detectMode = TriggerDetectMode.CharacterPosition,
                    _kind = kind,
                    _useZoneConstraint = true,
                    _zone = new ZoneData { _transform = me, _bounds = new Bounds(Vector3.zero, Vector3.one * 2) },
                };
                handler(trigger);
            });
            return trigger;
        }

        private static void Hold(KeyCode key, int frames)
        {
            Input.PressKey(key);
            Host.Frames(frames);
            Input.ReleaseKey(key);
            Host.Frames(30);
        }
    }
}
