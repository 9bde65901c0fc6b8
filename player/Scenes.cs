using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Photon.Voice.Unity;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.World;
using SelviVio.App.Screens.Game.Popups.Game;
using SelviVio.App.Screens.Game.Popups.Voice;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Services.Voice;
using System.IO;
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common.Popups;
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
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Screens.ScreensManager;
using SelviVio.App.Screens.Game.Admin;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Connecting;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Preparing.Badge;
using SelviVio.App.Screens.Wardrobe.Popups;
using SelviVio.App.Screens.Wardrobe.Wardrobe;
using SelviVio.Core.Services.Content.Model.Data;
using SelviVio.Core.Services.Content.Model.Enumerations;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using PrinoNo.AddressablesLib.Model.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SelviVio.Player
{
    /// <summary>
    /// The scenes' root objects, as the scene files hold them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The address that the events' documents name for their content steps.</summary>
        private const string ContentSteps = "Content/Steps";
        private const string WardrobeAssets = "Content/Wardrobe";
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
        /// with a language dropdown), the basic popups and the localization module with its table.
        /// </summary>
        public static void BuildFirst(string dataFolder)
        {
            Host.Build(() =>
            {
                var localization = new GameObject(nameof(LocalizationModule)).AddComponent<LocalizationModule>();
                var table = TextAsset.FromBytes("localization", File.ReadAllBytes(Path.Combine(dataFolder, "localization.tsv")));
                localization.Set("_textAssetsLocalizations", new System.Collections.Generic.List<TextAsset> { table });

                SceneBuilder.Add<BasicPopups>(null);

                var launchingApp = App<LaunchingApp>(null, LaunchingScreens);
                SceneBuilder.Add<LocalizationDropdownHelper>(launchingApp.GetComponentInChildren<SelectLanguageScreen>(true).transform);
                launchingApp.gameObject.SetActive(false);
                App<ParentApp>(parentApp => parentApp.Set("_launchingApp", launchingApp));
            });
        }

        /// <summary>
        /// The later scenes, which ContentService loads through Addressables in the order of the
        /// event's content steps: badge, the wardrobe catalogue, wardrobe, game.
        /// </summary>
        public static void RegisterLater()
        {
            Addressables.RegisterScene(PreparingScene, () => App<PreparingApp>(null, typeof(BadgeScreen)));
            Addressables.RegisterScene(WardrobeScene, () =>
            {
                App<WardrobeApp>(null, typeof(WardrobeScreen));
                SceneBuilder.Add<WardrobePopups>(null);
            });
            Addressables.RegisterScene(GameScene, BuildGame);

            var wardrobe = ScriptableObject.CreateInstance<WardrobeAssetsObject>();
            wardrobe._data._customAvatarPrefabs = new[] { Avatar("Avatar A"), Avatar("Avatar B") };
            Addressables.RegisterAsset(WardrobeAssets, wardrobe);

            var steps = ScriptableObject.CreateInstance<ContentStepsObject>();
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(PreparingScene) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.ContentObject, _contentReference = new AssetReferenceT<BaseContentObject>(WardrobeAssets) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(WardrobeScene) });
            steps._steps.Add(new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(GameScene) });
            Addressables.RegisterAsset(ContentSteps, steps);
        }

        /// <summary>
        /// The game scene: the game app and its screens, the services with their characters'
        /// prefabs and voice objects, the world and the game's popups.
        /// </summary>
        private static void BuildGame()
        {
            App<GameApp>(null, typeof(ConnectingScreen), typeof(GameplayScreen), typeof(ChatScreen), typeof(AdminScreen));

            var network = new GameObject(nameof(NetworkService)).AddComponent<NetworkService>();
            var pairType = typeof(NetworkService).GetNestedType("PrefabIdPair", BindingFlags.NonPublic);
            var pairs = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(pairType));
            pairs.Add(Pair(pairType, NetworkService.PrefabIdKind.NetworkCharacter, SceneBuilder.Prefab<NetworkCharacterEntity>().gameObject));
            pairs.Add(Pair(pairType, NetworkService.PrefabIdKind.MyLocalCharacter, SceneBuilder.Prefab<MyLocalCharacterEntity>().gameObject));
            pairs.Add(Pair(pairType, NetworkService.PrefabIdKind.OtherLocalCharacter, SceneBuilder.Prefab<OtherLocalCharacterEntity>().gameObject));
            network.Set("_prefabIdPairs", pairs);

            var voice = new GameObject(nameof(VoiceService)).AddComponent<VoiceService>();
            var voicePure = new GameObject("VoicePure");
            voicePure.transform.SetParent(voice.transform);
            voicePure.AddComponent<Recorder>();
            voice.Set("_gameObjectVoicePure", voicePure);
            SceneBuilder.Fill(voice, 0);

            var hall = SceneBuilder.Add<LocationHolder>(null, false, "Hall");
            hall._data._zone._transform = hall.transform;
            hall._data._zone._bounds = new Bounds(Vector3.zero, new Vector3(20, 0, 20));
            hall.gameObject.SetActive(true);
            foreach (CameraKind kind in Enum.GetValues(typeof(CameraKind)))
            {
                var camera = new GameObject(kind + "Camera").AddComponent<Camera>();
                camera.gameObject.AddComponent<CameraHolder>()._data = new CameraData { _cameraKind = kind, _camera = camera, _transform = camera.transform };
            }
            SceneBuilder.Add<WorldModule>(null);
            SceneBuilder.Add<GamePopups>(null);
            SceneBuilder.Add<VoicePopups>(null);
            SceneBuilder.Add<WardrobePopups>(null);
        }

        private static object Pair(Type pairType, NetworkService.PrefabIdKind kind, GameObject prefab)
        {
            var pair = Activator.CreateInstance(pairType, true);
            pairType.GetField("_prefab").SetValue(pair, prefab);
            pairType.GetField("_prefabIdKind").SetValue(pair, kind);
            return pair;
        }

        /// <summary>An avatar prefab of the wardrobe catalogue, with its preview sprite.</summary>
        private static AvatarPrefabHolder Avatar(string name)
        {
            var holder = SceneBuilder.Prefab<AvatarPrefabHolder>(name);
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
