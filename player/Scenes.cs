using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Photon.Voice.Unity;
using SelviVio.App.Modules.Character.Components.Common;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Components.My;
using SelviVio.App.Modules.Character.Components.Other;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Systems.Triggering;
using SelviVio.Libs.InputLib.Modules.Input;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.RenderingLib.Modules.Culling;
using SelviVio.App.Modules.World;
using SelviVio.App.Modules.World.Components;
using SelviVio.Core.Modules.Navigation.Model.Data;
using SelviVio.App.Screens.Game.Popups.Game;
using SelviVio.App.Screens.Game.Popups.Voice;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Services.Voice;
using System.IO;
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Launching.EditInfo;
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.LogIn;
using SelviVio.App.Screens.Launching.Profile;
using SelviVio.App.Screens.Launching.SelectLanguage;
using SelviVio.App.Screens.Launching.SignUp;
using SelviVio.App.Screens.Launching.Start;
using SelviVio.App.Screens.Launching.Welcome;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.Localization.Components.Helpers;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Modules.Localization.Model.Data;
using SelviVio.App.Screens.Common.Components;
using TMPro;
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Screens.ScreensManager;
using SelviVio.App.Screens.Game.Admin;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Chat.Subviews;
using SelviVio.App.Screens.Game.Connecting;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Eye;
using SelviVio.App.Screens.Game.Gameplay.Subviews.GameSettings;
using SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Reactions;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Tutorial;
using SelviVio.App.Screens.Game.Gameplay.Subviews.VideoSettings;
using SelviVio.App.Screens.Game.Gameplay.Subviews.VoiceHud;
using SelviVio.App.Screens.Common.Subviews.Quit;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.App.Screens.Preparing.Badge;
using SelviVio.App.Screens.Wardrobe.Popups;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe.Components;
using SelviVio.Core.Model.Users.Configs;
using PrinoNo.AssFramework.App.Modules.Debug.Components;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using SelviVio.App.Screens.Wardrobe.Wardrobe;
using SelviVio.Core.Services.Content.Model.Data;
using SelviVio.Core.Services.Content.Model.Enumerations;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using PrinoNo.AddressablesLib.Model.Data;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;

namespace SelviVio.Player
{
    /// <summary>
    /// The scenes' root objects, as the scene files hold them.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The address that the events' documents name for their content steps.</summary>
        private const string ContentSteps = "Content/Steps";
        private const string WardrobeAssets = "Content/Wardrobe";
        private const string EventLocalization = "Content/Localization";
        private const string PreparingScene = "Scenes/Preparing";
        private const string WardrobeScene = "Scenes/Wardrobe";
        private const string GameScene = "Scenes/Game";

        private static readonly Type[] LaunchingScreens =
        {
            typeof(StartScreen), typeof(SelectLanguageScreen), typeof(WelcomeScreen), typeof(LogInScreen),
            typeof(SignUpEmailPassScreen), typeof(SignUpConfirmEmailScreen), typeof(SignUpUserInfoScreen),
            typeof(EditInfoScreen), typeof(ProfilePhotoScreen), typeof(EventsScreen),
        };

        /// <summary>
        /// The first scene: the parent app with the inactive launching app (its language screen
        /// with a language dropdown, the sign-up screen's policy link), the basic popups, the quit panel (Esc and the fullscreen keys
        /// in every scene) and the localization module with its table.
        /// </summary>
        public static void BuildFirst(string dataFolder)
        {
            Host.Build(() =>
            {
                var localization = new GameObject(nameof(LocalizationModule)).AddComponent<LocalizationModule>();
                var table = TextAsset.FromBytes("localization", File.ReadAllBytes(Path.Combine(dataFolder, "localization.tsv")));
                localization.Set("_textAssetsLocalizations", new System.Collections.Generic.List<TextAsset> { table });

                // The loading popup's texts sit in its container, which its minimal mode hides; the
                // in-app browser's buttons in its bottom bar, which its variant without buttons hides.
                var popups = SceneBuilder.Add<BasicPopups>(null);
                var loading = popups.GetComponentInChildren<LoadingPopupSubview>(true);
                Under(loading, "_container", "_textContent", "_textProgress", "_progressHelper");
                Under(popups.GetComponentInChildren<App.Screens.Common.Popups.NativeBrowsing.NativeBrowsingPopupSubview>(true), "_gameObjectBottom", "_buttonGo", "_buttonHide");
                SceneBuilder.Add<QuitHudSubview>(null);

                var launchingApp = App<LaunchingApp>(null, LaunchingScreens);
                SceneBuilder.Add<LocalizationDropdownHelper>(launchingApp.GetComponentInChildren<SelectLanguageScreen>(true).transform);
                var events = launchingApp.GetComponentInChildren<EventsScreen>(true);
                Under(events, "_toggles", "_toggleEvents", "_toggleDemo");
                // The list's two tabs, private events or public ones, one of them on.
                var tabs = ((GameObject)Get(events, "_toggles")).AddComponent<ToggleGroup>();
                ((Toggle)Get(events, "_toggleEvents")).Set("m_Group", tabs);
                ((Toggle)Get(events, "_toggleDemo")).Set("m_Group", tabs).isOn = true;
                PolicyLink((Toggle)Get(launchingApp.GetComponentInChildren<SignUpEmailPassScreen>(true), "_togglePolicy"));
                launchingApp.gameObject.SetActive(false);
                App<ParentApp>(parentApp =>
                {
                    // The level at which ParentApp registers D+7, and the FPS view that D+7 shows and hides.
                    parentApp.Set("_launchingApp", launchingApp).Set("_debugLevel", DebugLevel.Low);
                    var debug = SceneBuilder.Add<DebugView>(parentApp.transform);
                    debug.Set("_gameObjectsViews", new List<GameObject> { SceneBuilder.Add<FpsHelper>(debug.transform, false).gameObject });
                });
            });
        }

        /// <summary>
        /// The label beside the privacy policy's toggle: its localized text holds the policy's link,
        /// which a tap on it opens.
        /// </summary>
        private static void PolicyLink(Toggle toggle)
        {
            var label = toggle.GetComponentInChildren<TextMeshProUGUI>(true);
            label.fontSize = 20;
            label.rectTransform.sizeDelta = new Vector2(200, 60);
            label.gameObject.AddComponent<TextProLocalizer>().Set("_id", "lnch.AcceptPrivacyPolicy");
            label.gameObject.AddComponent<TextLinkHelper>().Set("_text", label);
        }

        /// <summary>
        /// The later scenes, which ContentService loads through Addressables in the order of the
        /// event's content steps: badge, the wardrobe catalogue, wardrobe, the event's own localization
        /// (the game scene's rows), game.
        /// </summary>
        public static void RegisterLater(string dataFolder)
        {
            Addressables.RegisterScene(PreparingScene, () =>
            {
                // The badge form on page 1 and the company category on page 2, with the categories' config.
                var badge = App<PreparingApp>(null, typeof(BadgeScreen)).GetComponentInChildren<BadgeScreen>(true);
                var pages = new List<GameObject> { new GameObject("PageBadge"), new GameObject("PageCategory") };
                pages.ForEach(page => page.transform.SetParent(badge.transform, false));
                badge.Set("_pages", pages);
                Under(badge, pages[0], "_loadingHelper", "_inputName", "_inputPosition", "_inputCompany", "_togglePolicy");
                Under(badge, pages[1], "_dropdownCategory", "_inputCompanyCategory");
                var badges = SceneBuilder.Add<BadgesConfigHolder>(null).GetConfig();
                badges._companyCategoriesIds.AddRange(new[] { "bdg.Studio", "bdg.Publisher", "bdg.Press", "bdg.Other" });
                badges._categoryColors = new List<Color> { Color.green, Color.blue, Color.red, Color.gray };
            });
            Addressables.RegisterScene(WardrobeScene, () =>
            {
                App<WardrobeApp>(null, typeof(WardrobeScreen));
                AddWardrobePopups();
            });
            Addressables.RegisterScene(GameScene, BuildGame);

            var wardrobe = ScriptableObject.CreateInstance<WardrobeAssetsObject>();
            wardrobe._data._customAvatarPrefabs = new[] { Avatar("Avatar A"), Avatar("Avatar B") };
            Addressables.RegisterAsset(WardrobeAssets, wardrobe);
            var localization = ScriptableObject.CreateInstance<LocalizationObject>();
            localization.Set("_textAsset", TextAsset.FromBytes("localization-event", File.ReadAllBytes(Path.Combine(dataFolder, "localization-event.tsv"))));
            Addressables.RegisterAsset(EventLocalization, localization);

            var steps = ScriptableObject.CreateInstance<ContentStepsObject>();
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(PreparingScene) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.ContentObject, _contentReference = new AssetReferenceT<BaseContentObject>(WardrobeAssets) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(WardrobeScene) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.ContentObject, _contentReference = new AssetReferenceT<BaseContentObject>(EventLocalization) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(GameScene) });
            Addressables.RegisterAsset(ContentSteps, steps);
        }

        /// <summary>
        /// The game scene: the game app and its screens with the HUD panels, tutorial pages and
        /// admin panels placed under them, the services with their characters' prefabs and voice
        /// objects, the rooms and two locations, a video screen, cameras, the world and the game's popups;
        /// then the world's parts (Scenes.World.cs).
        /// </summary>
        private static void BuildGame()
        {
            var game = App<GameApp>(null, typeof(ConnectingScreen), typeof(GameplayScreen), typeof(ChatScreen), typeof(AdminScreen));
            AddUnder<GameplayScreen>(game, typeof(EyeHudSubview), typeof(GameSettingsHudSubview), typeof(OtherUserHudSubview),
                typeof(ReactionsHudSubview), typeof(VideoSettingsHudSubview), typeof(VoiceHudSubview));
            var reactions = game.GetComponentInChildren<ReactionsHudSubview>(true);
            reactions.Set("_buttonsFeatures", Buttons(reactions, "Feature", 5)).Set("_buttonsAnimatedReactions", Buttons(reactions, "Reaction", 6));
            // The chat's emoji panel holds a row of emoji, each adding <sprite=n> by its place in the row.
            var send = game.GetComponentInChildren<SendMessageSubview>(true);
            send.Set("_buttonsEmoji", Buttons(((GameObject)send.Get("_gameObjectEmojiPanel")).transform, "Emoji", 8));
            AddUnder<TutorialPopupSubview>(game, typeof(TutorialPageItem), typeof(TutorialPageItem));
            // The settings panel's language choice, whose change the panel follows while it is open.
            SceneBuilder.Add<LocalizationDropdownHelper>(game.GetComponentInChildren<GameSettingsTopSubview>(true).transform);
            AddUnder<AdminParentSubview>(game, typeof(DebugSubview), typeof(EventSettingsSubview), typeof(PlayerRolesSubview),
                typeof(SanctionsSubview), typeof(SpecialObjectsSubview), typeof(VideoStreamsSubview), typeof(WeatherSubview));
            // The selected user's part waits in its container, with the role toggle that the panel copies beside itself for
            // each role, naming each copy on its label; the toggle stays shown, as a hidden copy's label would not be found.
            var selected = game.GetComponentInChildren<PlayerRolesSubview>(true).Get("_selectedPlayerUi");
            Under(selected, "_container", "_buttonApply", "_buttonCopy", "_buttonHide", "_loadingHelper", "_textInfo", "_textMask", "_textName");
            var roleToggle = SceneBuilder.Add<Toggle>(((GameObject)selected.Get("_container")).transform, true, "RoleToggle");
            SceneBuilder.Add<TextMeshProUGUI>(roleToggle.transform, true, "Label");
            selected.Set("_togglePrefab", roleToggle);

            var network = new GameObject(nameof(NetworkService)).AddComponent<NetworkService>();
            var pairType = typeof(NetworkService).GetNestedType("PrefabIdPair", BindingFlags.NonPublic);
            var pairs = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(pairType));
            pairs.Add(Pair(pairType, NetworkService.PrefabIdKind.NetworkCharacter, SceneBuilder.Prefab<NetworkCharacterEntity>().gameObject));
            pairs.Add(Pair(pairType, NetworkService.PrefabIdKind.MyLocalCharacter, MyCharacter()));
            pairs.Add(Pair(pairType, NetworkService.PrefabIdKind.OtherLocalCharacter, OtherCharacter()));
            network.Set("_prefabIdPairs", pairs);

            var voice = new GameObject(nameof(VoiceService)).AddComponent<VoiceService>();
            var voicePure = new GameObject("VoicePure");
            voicePure.transform.SetParent(voice.transform);
            voicePure.AddComponent<Recorder>();
            voice.Set("_gameObjectVoicePure", voicePure);
            SceneBuilder.Fill(voice, 0);

            var rooms = SceneBuilder.Add<RoomsHolder>(null, false, "Rooms");
            rooms._data._transformRooms = rooms.transform;
            rooms._data._size = new Vector3(40, 5, 40);
            rooms._data._numAreas = new Vector3Int(2, 1, 2);
            rooms.gameObject.SetActive(true);
            Location("Hall", 1, Vector3.zero, 20);
            Location("Garden", GardenLocation, new Vector3(15, 0, 15), 6);
            var screen = SceneBuilder.Add<VideoStreamPerformer>(null, true, "HallScreen");
            screen.Set("_transformPoints", new List<Transform> { screen.transform }).Set("_roomsGroup", new RoomsGroup { _rooms = { HallRoom } });
            // The main camera renders what the watcher sees, so it stands at the watcher's pose.
            var watcher = GameCamera(null, CameraKind.Watcher).transform;
            foreach (CameraKind kind in Enum.GetValues(typeof(CameraKind)))
                if (kind != CameraKind.Watcher && kind != CameraKind.My) GameCamera(kind == CameraKind.Main ? watcher : null, kind);
            foreach (var module in new[] { typeof(InputModule), typeof(NavigationModule), typeof(CamerasModule), typeof(TriggeringSystem) })
                SceneBuilder.Add(module, null);
            SceneBuilder.Add<CullingModule>(null).Set("_shaderOcclusion", Shader.Find("Hidden/PrinoNo/Occlusion"));
            SceneBuilder.Add<WorldModule>(null);
            SceneBuilder.Add<GamePopups>(null);
            SceneBuilder.Add<VoicePopups>(null);
            AddWardrobePopups();

            WorldNames();
            WorldState();
            Stage();
            HallTriggers();
            Floors();
            HallCrowd();
            CullingZones();
            BuildActivities(game);
            Questions(game);
            VideoStreamRows(game);
            AdminRights(game);
            RenderPipeline();
        }

        /// <summary>
        /// My character's prefab: its body (rigidbody, a resting agent, the spinner) on the root,
        /// the click that walks it, its features, the reactions and the selfie, off until used, and the
        /// paintball paint on its avatar.
        /// </summary>
        private static GameObject MyCharacter()
        {
            var go = new GameObject(nameof(MyLocalCharacterEntity));
            var agent = go.AddComponent<NavMeshAgent>();
            agent.enabled = false;
            var character = go.AddComponent<MyLocalCharacterEntity>().Set("_rigidbody", go.AddComponent<Rigidbody>()).Set("_navMeshAgent", agent);
            go.AddComponent<Spinner>();
            FloorWalker(go, agent);
            // My own camera, held at arm's length and turned to me: the selfie's, and the one that
            // others' badges measure their distance from.
            var mine = GameCamera(go.transform, CameraKind.My).transform;
            mine.localPosition = new Vector3(0.3f, 1.5f, 0.8f);
            mine.localRotation = Quaternion.Euler(0, 180, 0);
            SceneBuilder.Fill(character, 0);
            var features = new List<BaseFeature>();
            foreach (FeatureKind kind in Enum.GetValues(typeof(FeatureKind)))
            {
                BaseFeature feature;
                if (kind == FeatureKind.Selfie)
                {
                    feature = character.GetComponentInChildren<SelfieFeature>(true);
                }
                else if (kind == FeatureKind.Applause)
                {
                    var applause = new GameObject(kind.ToString()).AddComponent<ApplauseFeature>();
                    applause.Set("_audioSources", new List<AudioSource> { ApplauseSource(applause.gameObject) });
                    feature = applause;
                }
                else
                {
                    feature = new GameObject(kind.ToString()).AddComponent<AutoDeactivateFeature>();
                }
                feature.transform.SetParent(go.transform, false);
                feature._kind = kind;
                feature.Set("_isMine", true);
                feature.gameObject.SetActive(false);
                features.Add(feature);
            }
            character.Set("_features", features);
            Painting(character);
            return Host.MakePrefab(WiredToRoot(go));
        }

        /// <summary>
        /// Another user's character prefab, with the badge above its head, hidden until near, the trigger
        /// that E acts on, and the paintball paint on its avatar.
        /// </summary>
        private static GameObject OtherCharacter()
        {
            var character = SceneBuilder.Add<OtherLocalCharacterEntity>(null);
            var badge = new GameObject(nameof(BadgePerformer)).AddComponent<BadgePerformer>();
            badge.transform.SetParent(character.transform, false);
            badge.Set("_characterEntity", character);
            SceneBuilder.Fill(badge, 1);
            // The badge's texts, photo and category sit in the badge, which shows them near and hides them afar.
            Under(badge, "_gameObjectBadge", "_gameObjectCategory", "_loadingHelper", "_textInfo", "_textName");
            Under(badge, "_gameObjectCategory", "_rendererCategory", "_textCategory");
            ((GameObject)badge.Get("_gameObjectBadge")).SetActive(false);
            InteractionTrigger(character);
            Painting(character);
            return Host.MakePrefab(WiredToRoot(character.gameObject));
        }

        /// <summary>Every part that moves or reads the character is given the character's root, as in the prefab.</summary>
        private static GameObject WiredToRoot(GameObject character)
        {
            foreach (var part in character.GetComponentsInChildren<MonoBehaviour>(true))
                for (var type = part.GetType(); type != null; type = type.BaseType)
                    type.GetField("_transformCharacter", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        ?.SetValue(part, character.transform);
            return character;
        }

        /// <summary>A location for the map and the teleports: a square zone of the given side.</summary>
        private static void Location(string name, int id, Vector3 center, float side)
        {
            var location = SceneBuilder.Add<LocationHolder>(null, false, name);
            location.transform.position = center;
            location._data._locationId = id;
            location._data._nameOnMapLocalizationId = name;
            location._data._zone._transform = location.transform;
            location._data._zone._bounds = new Bounds(Vector3.zero, new Vector3(side, 0, side));
            location.gameObject.SetActive(true);
        }

        /// <summary>A row of buttons under a panel, as many as the panel's design has.</summary>
        private static List<Button> Buttons(Component panel, string name, int count)
        {
            var buttons = new List<Button>();
            for (var i = 0; i < count; i++)
                buttons.Add(SceneBuilder.Add<Button>(panel.transform, true, name + (i + 1)));
            return buttons;
        }

        /// <summary>Objects that the scene places under a screen's or panel's object.</summary>
        private static void AddUnder<T>(Component app, params Type[] children) where T : Component
        {
            var parent = app.GetComponentInChildren<T>(true).transform;
            foreach (var child in children)
                SceneBuilder.Add(child, parent);
        }

        private static object Pair(Type pairType, NetworkService.PrefabIdKind kind, GameObject prefab)
        {
            var pair = Activator.CreateInstance(pairType, true);
            pairType.GetField("_prefab").SetValue(pair, prefab);
            pairType.GetField("_prefabIdKind").SetValue(pair, kind);
            return pair;
        }

        /// <summary>
        /// The wardrobe's popups: the avatar tile that the list copies sits in the scene under the
        /// tiles' container, its toggle in the container's one toggle group, so one tile is on at a time.
        /// </summary>
        private static void AddWardrobePopups()
        {
            var popup = SceneBuilder.Add<WardrobePopups>(null).GetComponentInChildren<WardrobePopupSubview>(true);
            var container = (Transform)Get(popup, "_transformItemsContainer");
            var tile = SceneBuilder.Add<AvatarItem>(container, false);
            ((Toggle)Get(tile, "_toggle")).Set("m_Group", container.gameObject.AddComponent<ToggleGroup>());
            popup.Set("_avatarItemPrefab", tile);
        }

        /// <summary>An avatar prefab of the wardrobe catalogue, with its seat quad, its levels of detail and its preview sprite.</summary>
        private static AvatarPrefabHolder Avatar(string name)
        {
            AvatarPrefabHolder holder = null;
            // Built as an asset is: its parts get no messages until a clone of it is made.
            Host.Build(() =>
            {
                holder = SceneBuilder.Add<AvatarPrefabHolder>(null, true, name);
                // The quad under the avatar that marks a seated character.
                var quad = SceneBuilder.Add<CharacterQuad>(holder.transform);
                quad._renderer = quad.gameObject.AddComponent<MeshRenderer>();
                quad._renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                holder._data._distanceLodGroup = AvatarLods(holder);
                Host.MakePrefab(holder);
            });
            holder._data._animator = holder.gameObject.AddComponent<Animator>();
            holder._data._transform = holder.transform;
            var sprite = name + "/Sprite";
            Addressables.RegisterAsset(sprite, Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f));
            holder._data._spriteReference = new AssetReferenceSprite(sprite);
            return holder;
        }

        /// <summary>An app with its screens manager and its screens, hidden until shown.</summary>
        private static T App<T>(Action<T> configure, params Type[] screens) where T : BaseApp
        {
            var app = new GameObject(typeof(T).Name).AddComponent<T>();
            configure?.Invoke(app);
            var manager = SceneBuilder.Add<DefaultScreensManager>(app.transform);
            foreach (var screen in screens)
                SceneBuilder.Add(screen, manager.transform, false);
            SceneBuilder.Fill(app, 0);
            return app;
        }

        /// <summary>Places the objects that the named fields hold under the given object, or the one that a field names.</summary>
        private static void Under(object owner, object parent, params string[] fields)
        {
            Transform Place(object o) => o is GameObject go ? go.transform : ((Component)o).transform;
            var target = Place(parent is string name ? Get(owner, name) : parent);
            foreach (var field in fields)
                Place(Get(owner, field)).SetParent(target, false);
        }

        private static T Set<T>(this T target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (info == null) continue;
                info.SetValue(target, value);
                break;
            }
            return target;
        }
    }
}
