using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrinoNo.AddressablesLib.Components;
using PrinoNo.AddressablesLib.Model.Data;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Components.Activators;
using PrinoNo.CoreLib.Components.Conditions;
using PrinoNo.EnumLib.Model.Data;
using PrinoNo.EnumLib.Model.EnumAttributes;
using PrinoNo.RenderingLib.Modules.Culling.Model.DataHolders;
using PrinoNo.RenderingLib.Modules.Culling.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Lod.Components;
using PrinoNo.RenderingLib.Modules.Lod.Model.Data;
using PrinoNo.RenderingLib.Modules.Pipeline.Components.Renderers;
using SelviVio.Activities.Entities.Triggered;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Screens.Subviews.Activities;
using SelviVio.App.Apps;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Components.My;
using SelviVio.App.Modules.Character.Components.Other;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.World.Components;
using SelviVio.App.Modules.World.Model.DataHolders;
using SelviVio.App.Modules.World.Model.EnumAttributes;
using SelviVio.App.Screens.Game.Admin;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Game.Gameplay.Subviews.GameSettings;
using SelviVio.App.Systems.Gameplay.Entities;
using SelviVio.Core.Components.Conditions;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Modules.Navigation.Components;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Core.Services.Chat.Components;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Voice.Components;
using SelviVio.Core.Services.Voice.Model.Data;
using SelviVio.Core.Services.Voice.Model.EnumAttributes;
using SelviVio.Core.Services.Voice.Model.Enumerations;
using SelviVio.Core.Systems.Triggering.Components;
using SelviVio.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Libs.GeometryLib.Model.Data;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.AddressableAssets;
using UniversalRenderPipelineAsset = UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset;
using UnityEngine.UI;

namespace SelviVio.Player
{
    /// <summary>
    /// The game scene's world: who may open the admin tools, the shared world state, what a user
    /// acts on and walks over, the questions channel and the stage's voice zone, streamed content and the crowd,
    /// and the rendering setup. Positions: the hall is room 1 (the spawn square ±10 around the
    /// origin, the garden at (15, 15)); the stage is room 2, north of the hall.
    /// </summary>
    public static partial class Scenes
    {
        private const int HallRoom = 1;
        private const int StageRoom = 2;
        private const int GardenLocation = 2;
        private const int StageLocation = 3;
        private static readonly Vector3 StageCenter = new Vector3(0, 0, 27.5f);
        private const string StageMesh = "World/Stage/Mesh";
        private const string StageMaterial = "World/Stage/Material";

        /// <summary>The names of the scene's rooms, video streams, special objects, world parts, voice zones and the event's own roles.</summary>
        private static void WorldNames()
        {
            var names = new GameObject("Enums");
            // The event's own roles follow the game's (Scenes.Activities.cs).
            Names<PlayerRoleEnumContainer, PlayerRoleEnumAttribute>(names, "Captain", "RedTeam", "BlueTeam", "GreenTeam", "LotteryPlayer", "LotteryWinner");
            Names<RoomEnumContainer, RoomEnumAttribute>(names, "Hall", "Stage");
            Names<VideoStreamEnumContainer, VideoStreamEnumAttribute>(names, "HallScreen");
            Names<SpecialObjectServerEnumContainer, SpecialObjectServerEnumAttribute>(names, "Banner", "Fountain", "Lottery");
            Names<WorldPartEnumContainer, WorldPartEnumAttribute>(names, "HallDecor", "StageSet");
            Names<VoiceZoneEnumContainer, VoiceZoneEnumAttribute>(names, "StageVoice");
        }

        private static T Names<T, TAttribute>(GameObject holder, params string[] names)
            where T : BaseEnumContainer<TAttribute> where TAttribute : BaseEnumAttribute, new()
        {
            var container = holder.AddComponent<T>();
            container._items = names.Select(n => new EnumItem { _name = n }).ToList();
            return container;
        }

        /// <summary>
        /// The world state that the server's shared data switches: the banner and the
        /// fountain by their server ids, the bushes by the vegetation level, the hall's decor while
        /// in the hall, and the day and night lights and skies.
        /// </summary>
        private static void WorldState()
        {
            SpecialObject("Banner", new Vector3(0, 3, 9), 1, 0, SpecialObjectData.ActivationMode.Server);
            SpecialObject("Fountain", new Vector3(15, 0, 15), 2, 0, SpecialObjectData.ActivationMode.Server);
            SpecialObject("Bushes", new Vector3(-6, 0, 6), 0, 2, SpecialObjectData.ActivationMode.Local);

            WorldPart(new GameObject("HallDecor"), 1, HallRoom);

            var dayNight = SceneBuilder.Add<DayNightPerformer>(null, true, "DayNight");
            ((Material)dayNight.Get("_materialSkyDay")).color = new Color(0.5f, 0.7f, 1f);
            ((Material)dayNight.Get("_materialSkyNight")).color = new Color(0.02f, 0.02f, 0.1f);
        }

        /// <summary>A part of the world, shown while the user is in its room.</summary>
        private static void WorldPart(GameObject part, int id, int roomId)
        {
            part.AddComponent<WorldPartHolder>()._data = new WorldPartData { _gameObject = part, _worldPartId = id };
            var group = new GameObject(part.name + "Group");
            var conditions = group.AddComponent<ConditionsContainer>();
            group.AddComponent<RoomCondition>().Set("_roomId", roomId);
            group.AddComponent<WorldPartsGroupHolder>()._data = new WorldPartsGroupData { _conditions = conditions, _worldParts = { id } };
        }

        private static GameObject SpecialObject(string name, Vector3 position, int serverId, int localId, SpecialObjectData.ActivationMode mode, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<SpecialObjectHolder>()._data = new SpecialObjectData
            {
                _gameObject = go, _specialObjectServerId = serverId, _specialObjectLocalId = localId, _activationMode = mode,
            };
            return go;
        }

        /// <summary>
        /// The stage north of the hall: its room, its place on the map, its voice zone where only
        /// speakers are heard, the eye that looks from it at the hall screen, and its
        /// set, a part of the world shown while the user is on the stage, whose mesh and material
        /// stream in while it is shown.
        /// </summary>
        private static void Stage()
        {
            var rooms = SceneBuilder.Add<RoomsHolder>(null, false, "StageRooms");
            rooms.transform.position = StageCenter;
            rooms._data = new RoomsData
            {
                _transformRooms = rooms.transform, _startRoomId = StageRoom, _size = new Vector3(20, 5, 15), _numAreas = new Vector3Int(2, 1, 1),
            };
            rooms.gameObject.SetActive(true);
            Location("Stage", StageLocation, StageCenter, 8);
            VoiceZone(null, 1, VoiceZoneMode.Speakers, StageRoom);

            var eye = Trigger(null, "StageEye", StageCenter, TriggerKind.UserAction, new Vector3(10, 2, 10));
            var view = new GameObject("EyeView").transform;
            view.SetParent(eye.transform, false);
            view.localPosition = new Vector3(0, 4, -2);
            view.LookAt(Vector3.zero);
            eye.AddComponent<EyeEntity>().Set("_transformCameraReference", view);

            Addressables.RegisterAsset(StageMesh, new Mesh { name = "Stage" });
            Addressables.RegisterAsset(StageMaterial, new Material(Shader.Find("Standard")) { name = "Stage" });
            var set = new GameObject("StageSet");
            set.transform.position = StageCenter;
            var filter = set.AddComponent<MeshFilter>();
            var renderer = set.AddComponent<MeshRenderer>();
            set.AddComponent<AddressablesLoader>()._data = new AddressablesLoaderData
            {
                _meshKeys = new[] { StageMesh }, _materialKeys = new[] { StageMaterial },
                _meshFilters = new[] { filter }, _filtersMeshIndices = new[] { 0 },
                _meshRenderers = new[] { renderer }, _renderersMaterialsIndices = new[] { 0 },
                _materialsData = new[] { new AddressablesLoaderData.MaterialsData { _keysIndices = new[] { 0 }, _materials = new Material[1] } },
            };
            set.SetActive(false);
            WorldPart(set, 2, StageRoom);
        }

        /// <summary>A voice zone, joined while its room is the user's.</summary>
        public static VoiceZone VoiceZone(Transform parent, int id, VoiceZoneMode mode, int roomId)
        {
            var go = new GameObject("VoiceZone" + id);
            go.transform.SetParent(parent, false);
            go.AddComponent<ConditionsContainer>();
            var zone = go.AddComponent<VoiceZone>().Set("_data", new VoiceZoneData { _id = id, _mode = mode });
            go.AddComponent<RoomCondition>().Set("_roomId", roomId);
            return zone;
        }

        /// <summary>
        /// What a user acts on in the hall and the garden: a gate in the hall's south-west
        /// corner that sends whoever steps on it to the garden, and the garden's sign that shows its
        /// message on E.
        /// </summary>
        private static void HallTriggers()
        {
            var gate = Trigger(null, "GardenGate", new Vector3(-15, 0, -15), TriggerKind.ManyAtOnce, new Vector3(2, 2, 2));
            gate.AddComponent<TeleportEntity>().Set("_locationId", GardenLocation);

            var sign = Trigger(null, "GardenSign", new Vector3(15, 0, 15), TriggerKind.UserAction, new Vector3(8, 2, 8));
            sign.AddComponent<MessageEntity>().Set("_contentLocalizationId", "Garden").Set("_buttonLocalizationId", "cmn.Ok");
        }

        /// <summary>
        /// A trigger whose zone is a box around its own object, detected by the character's
        /// position: acted on with E (user action) or stepped on (the other kinds).
        /// </summary>
        private static GameObject Trigger(Transform parent, string name, Vector3 position, TriggerKind kind, Vector3 size)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.AddComponent<ConditionsContainer>();
            var holder = go.AddComponent<TriggerHolder>();
            holder._data = new TriggerData
            {
                _detectMode = TriggerDetectMode.CharacterPosition, _kind = kind, _useZoneConstraint = true,
                _zone = new ZoneData { _transform = go.transform, _bounds = new Bounds(Vector3.zero, size) },
            };
            if (kind == TriggerKind.UserAction) go.AddComponent<TriggerUserActionCondition>().Set("_holder", holder);
            else go.AddComponent<TriggerCondition>().Set("_holder", holder);
            return go;
        }

        /// <summary>On the other character's prefab: E within a step of them opens their panel.</summary>
        private static void InteractionTrigger(Component character)
        {
            var trigger = Trigger(character.transform, nameof(InteractionInitiator), Vector3.zero, TriggerKind.UserAction, new Vector3(3, 2, 3));
            // The zone goes where the character goes.
            trigger.GetComponent<TriggerHolder>()._data._zone._isDynamic = true;
            trigger.AddComponent<InteractionInitiator>().Set("_userIdProvider", new UserIdProviderData { _mode = UserIdProviderData.Mode.UseProviderInParent });
        }

        /// <summary>
        /// On my character's prefab: a click on a floor walks me to the point clicked. Its
        /// trigger takes the gaze's hits on the floor layer, whichever floor they meet, and gives
        /// way to any other trigger that E acts on.
        /// </summary>
        private static void FloorWalker(GameObject character, NavMeshAgent agent)
        {
            var go = new GameObject(nameof(NavMeshMover));
            go.transform.SetParent(character.transform, false);
            go.AddComponent<ConditionsContainer>();
            var holder = go.AddComponent<TriggerHolder>();
            holder._data = new TriggerData
            {
                _detectMode = TriggerDetectMode.OuterCollidersPhysics, _targetDetectMode = TriggerDetectMode.GazePhysics,
                _targetLayerMask = Layers.FloorMask, _kind = TriggerKind.UserAction, _hasLowPriority = true,
                _zone = new ZoneData { _transform = go.transform },
            };
            go.AddComponent<TriggerUserActionCondition>().Set("_holder", holder);
            go.AddComponent<NavMeshMover>().Set("_triggerHolder", holder).Set("_navMeshAgent", agent);
        }

        /// <summary>The floors, on the floor layer: the hall's, which holds the garden, and the stage's.</summary>
        private static void Floors()
        {
            Floor("HallFloor", Vector3.zero, new Vector3(40, 1, 40));
            Floor("StageFloor", StageCenter, new Vector3(20, 1, 15));
        }

        /// <summary>A floor whose top lies at its center's height.</summary>
        private static void Floor(string name, Vector3 center, Vector3 size)
        {
            var floor = new GameObject(name) { layer = Layers.Floor };
            floor.transform.position = center + Vector3.down * size.y / 2;
            floor.AddComponent<BoxCollider>().size = size;
        }

        /// <summary>The questions to the speaker: their channel in the hall, and the question button shown while it is there.</summary>
        private static void Questions(GameApp game)
        {
            var gameplay = game.GetComponentInChildren<GameplayScreen>(true);
            QuestionsChannel(null);
            SpecialChannelGate(gameplay.transform, ((Button)gameplay.Get("_buttonQuestion")).gameObject);
        }

        /// <summary>
        /// The special "Questions" channel, subscribed while the user is in the hall, whose speaker
        /// takes the audience's questions.
        /// </summary>
        public static ConditionChatChannel QuestionsChannel(Transform parent)
        {
            var go = new GameObject("QuestionsChannel");
            go.transform.SetParent(parent, false);
            go.AddComponent<ConditionsContainer>();
            var channel = go.AddComponent<ConditionChatChannel>().Set("_channel", new MetaVisibleChannel { _isSpecial = true, _visibleName = "Questions" });
            go.AddComponent<RoomCondition>().Set("_roomId", HallRoom);
            return channel;
        }

        /// <summary>Shows its objects while a special channel is present: the question button.</summary>
        public static GameObject SpecialChannelGate(Transform parent, params GameObject[] shown)
        {
            var gate = Gate(parent, "SpecialChannel", shown);
            gate.AddComponent<SpecialChannelCondition>();
            return gate;
        }

        /// <summary>
        /// Admin rights as the scene gates them: the admin menu, in a holder under the
        /// admin screen, and the settings' admin button shown to holders of SuperAdmin or an admin
        /// role; each admin panel's button to SuperAdmin or the panel's own role.
        /// </summary>
        private static void AdminRights(GameApp game)
        {
            var menu = game.GetComponentInChildren<AdminParentSubview>(true);
            var holder = new GameObject("AdminRights").transform;
            holder.SetParent(game.GetComponentInChildren<AdminScreen>(true).transform, false);
            menu.transform.SetParent(holder, false);
            var settingsAdmin = (Button)game.GetComponentInChildren<GameSettingsTopSubview>(true).Get("_buttonAdmin");

            var gates = new GameObject("AdminGates").transform;
            gates.SetParent(game.transform, false);
            var admins = Enumerable.Range(PlayerRoleIds.SanctionsAdmin, PlayerRoleIds.SuperAdmin - PlayerRoleIds.SanctionsAdmin + 1).ToList();
            var admin = Gate(gates, "Admin", holder.gameObject, settingsAdmin.gameObject);
            // The menu comes with the rights closed, whatever O asked for before them.
            admin.GetComponent<ActionGameObjectsActivator>().Set("_gameObjectsToDeactivate", new List<GameObject> { menu.gameObject });
            admin.AddComponent<AnyPlayerRoleCondition>().Set("_ids", admins);
            foreach (var panel in menu.GetComponentsInChildren<BaseAdminSubview>(true))
                Gate(gates, panel.GetType().Name, panel._buttonToActivateSubview.gameObject)
                    .AddComponent<AnyPlayerRoleCondition>().Set("_ids", new List<int> { PlayerRoleIds.SuperAdmin, PanelRole(panel) });
        }

        /// <summary>The video streams panel's rows: their buttons show a label and an image, as a button does.</summary>
        private static void VideoStreamRows(GameApp game)
        {
            var row = (Component)game.GetComponentInChildren<VideoStreamsSubview>(true).Get("_videoStreamItemPrefab");
            foreach (var button in row.GetComponentsInChildren<Button>(true))
            {
                button.gameObject.AddComponent<Image>();
                SceneBuilder.Add<Text>(button.transform, true, "Text");
            }
            // The chromakey's distance factor leaves 0..1: its defaults are the offset -0.76 and the scale 15.
            var chromakey = row.Get("_chromakeySettingsItem");
            ((Slider)chromakey.Get("_sliderOffset")).minValue = -1;
            ((Slider)chromakey.Get("_sliderScale")).maxValue = 20;
        }

        /// <summary>The role that a panel is for besides SuperAdmin; the debug and event settings panels have none.</summary>
        private static int PanelRole(BaseAdminSubview panel) => panel switch
        {
            SanctionsSubview => PlayerRoleIds.SanctionsAdmin,
            PlayerRolesSubview => PlayerRoleIds.PlayerRolesAdmin,
            WeatherSubview => PlayerRoleIds.WeatherAdmin,
            SpecialObjectsSubview => PlayerRoleIds.SpecialObjectsAdmin,
            VideoStreamsSubview => PlayerRoleIds.VideoStreamsAdmin,
            ActivitiesAdminSubview a when (ActivityKind)a.Get("_activityKind") == ActivityKind.Presentation => PlayerRoleIds.PresentationsAdmin,
            ActivitiesAdminSubview => PlayerRoleIds.ActivitiesAdmin,
            _ => PlayerRoleIds.SuperAdmin,
        };

        /// <summary>
        /// An object that shows the given objects while its conditions (added after it) hold and
        /// hides them otherwise, through the activator entity that the game's scenes use.
        /// </summary>
        private static GameObject Gate(Transform parent, string name, params GameObject[] shown)
        {
            var gate = new GameObject(name + "Gate");
            gate.transform.SetParent(parent, false);
            gate.AddComponent<ConditionsContainer>();
            var activator = gate.AddComponent<ActionGameObjectsActivator>().Set("_gameObjectsToActivate", shown.ToList());
            gate.AddComponent<ActivatorEntity>().Set("_gameObjectsActivator", activator);
            return gate;
        }

        /// <summary>
        /// The hall's crowd that walks the square south of the screen, and the shared
        /// applause that plays when avatars clap.
        /// </summary>
        private static void HallCrowd()
        {
            var area = new GameObject("CrowdArea").transform;
            area.position = new Vector3(0, 0, -6);
            area.localScale = new Vector3(6, 1, 6);
            var features = new GameObject("BotFeatures");
            for (var i = 0; i < 2; i++)
            {
                var feature = new GameObject("Feature").AddComponent<AutoDeactivateFeature>();
                feature.transform.SetParent(features.transform);
                feature.gameObject.SetActive(false);
            }
            var crowd = new GameObject("HallCrowd").AddComponent<BotsContainerEntity>()
                .Set("_gameObjectFeaturesPrefab", Host.MakePrefab(features))
                .Set("_randomAreas", new List<Transform> { area })
                .Set("_minNumBots", 3)
                .Set("_maxNumBots", 3);
            var type = typeof(BotsContainerEntity).GetField("_type", BindingFlags.Instance | BindingFlags.NonPublic);
            type.SetValue(crowd, System.Enum.Parse(type.FieldType, "Walking"));

            var applause = new GameObject("Applause");
            applause.AddComponent<CommonApplausePerformer>().Set("_audioSources", new[] { ApplauseSource(applause), ApplauseSource(applause) });
        }

        /// <summary>The culling zones: the hall's north wall that blocks the view and the camera, and the garden's pavilion that it can hide.</summary>
        private static void CullingZones()
        {
            // The hall's north wall, which the camera stays in front of.
            var wall = CullingZone(null, "HallNorthWall", new Vector3(0, 2, 19), new Vector3(40, 4, 1), CullingZoneKind.Blocker).gameObject;
            wall.layer = LayerMask.NameToLayer("Wall");
            wall.AddComponent<BoxCollider>().size = new Vector3(40, 4, 1);
            CullingZone(null, "GardenPavilion", new Vector3(17, 1.5f, 17), new Vector3(3, 3, 3), CullingZoneKind.CanBeBlocked);
        }

        private static AudioSource ApplauseSource(GameObject go)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = AudioClip.Create("Applause", 44100, 1, 44100, false);
            return source;
        }

        /// <summary>A culling zone of the given kind around its object's renderer, which the culling module switches.</summary>
        public static CullingZoneHolder CullingZone(Transform parent, string name, Vector3 position, Vector3 size, CullingZoneKind kind)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.AddComponent<MeshRenderer>();
            var zone = go.AddComponent<CullingZoneHolder>();
            zone._data = new CullingZoneData { _kind = kind, _transform = go.transform, _bounds = new Bounds(Vector3.zero, size) };
            return zone;
        }

        /// <summary>
        /// An avatar's levels of detail: its skinned body near the camera, a simpler body
        /// beyond 15 m, each with its own blank material; the group follows its moving avatar.
        /// </summary>
        private static DistanceLodGroup AvatarLods(Component avatar)
        {
            SkinnedMeshRenderer Body(string name)
            {
                var body = new GameObject(name).AddComponent<SkinnedMeshRenderer>();
                body.transform.SetParent(avatar.transform, false);
                body.sharedMaterial = new Material(Shader.Find("Standard"));
                return body;
            }
            var group = avatar.gameObject.AddComponent<DistanceLodGroup>();
            var near = Body("Body");
            var far = Body("BodyFar");
            var data = new DistanceLodData { _distances = new[] { 15f }, _isStatic = false };
            data._subgroups.Add(new DistanceLodData.Subgroup
            {
                _id = "body", _radius = 1f, _localPosition = Vector3.up,
                _indexedRenderers = new[] { new DistanceLodData.Renderers { _renderers = { near } }, new DistanceLodData.Renderers { _renderers = { far } } },
            });
            group.SetData(data);
            return group;
        }

        /// <summary>
        /// A camera of the scene, registered by its holder. The main camera renders the view every
        /// frame; the others are rigs and anchors, or render only when asked (map, card, selfie).
        /// </summary>
        public static Camera GameCamera(Transform parent, CameraKind kind)
        {
            var camera = new GameObject(kind + "Camera").AddComponent<Camera>();
            camera.transform.SetParent(parent, false);
            camera.gameObject.AddComponent<CameraHolder>()._data = new CameraData { _cameraKind = kind, _camera = camera, _transform = camera.transform };
            if (kind == CameraKind.Main) camera.gameObject.tag = "MainCamera";
            else camera.enabled = false;
            return camera;
        }

        /// <summary>
        /// The project's quality settings: the render pipeline asset of the quality levels,
        /// whose renderer is PrinoNoRenderer, with its blit and blur shaders.
        /// </summary>
        public static UniversalRenderPipelineAsset RenderPipeline()
        {
            var data = ScriptableObject.CreateInstance<PrinoNoRendererData>();
            data._blitShader = Shader.Find("Hidden/PrinoNo/Blit");
            data._blurShader = Shader.Find("Hidden/PrinoNo/Blur");
            var asset = UniversalRenderPipelineAsset.Create(data);
            QualitySettings.renderPipeline = asset;
            return asset;
        }

        private static object Get(this object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
                if (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) is FieldInfo info)
                    return info.GetValue(target);
            return null;
        }
    }
}
