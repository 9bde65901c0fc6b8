using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChatServer;
using Firebase.Firestore;
using Photon.Pun;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using SelviVio.App.Apps;
using SelviVio.App.Modules.Character;
using SelviVio.App.Screens.Game.Connecting;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Launching.SelectLanguage;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization.Model.Data;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Player;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    /// <summary>
    /// The player's first scene, then its game scene with the models as the launch, badge and
    /// wardrobe scenes leave them, reached once for every test of the collection: GameApp's start
    /// adds static handlers (CommunicationSystem, VoiceService, WorldModule), so a second game
    /// scene in one process would not be a clean one. The tests share the scene and each puts
    /// back what it changes.
    /// </summary>
    public sealed class GameScene
    {
        public const int Me = 501;
        public const int EventId = 1001;

        /// <summary>How long the connecting screen stood before the game screens came.</summary>
        public readonly float ConnectingSeconds;

        /// <summary>Where my character stood when the game screens came.</summary>
        public readonly Vector3 StartPosition;

        public GameScene()
        {
            // A fresh run: its own data folder and no local data read by an earlier run, services, a
            // quit asked for earlier, the screen resolutions that the start adds to, and this
            // machine's display modes.
            System.Environment.SetEnvironmentVariable(SelviVio.Player.Program.KeptVariable, SelviVio.Tests.Player.FreshData.NewFolder());
            ((IDictionary)typeof(LocalModel).GetField("DataByKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            World.Clear();
            typeof(Host).GetProperty(nameof(Host.QuitRequested)).SetValue(null, false);
            ((IList)typeof(ResolutionsModule).GetField("Resolutions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            ChatHub.ResetAll();
            Screen.resolutions = new[]
            {
                new Resolution { width = 1280, height = 720 },
                new Resolution { width = 1024, height = 768 },
                new Resolution { width = 1920, height = 1080 },
                new Resolution { width = 2560, height = 1440 },
            };
            PhotonNetwork.Disconnect();
            Host.Frame();
            SelviVio.Player.Program.Start();
            FirebaseFirestore.ResetAll();
            Assert.True(Host.FramesUntil(() => Shown<SelectLanguageScreen>(), 300));

            // What the launch, badge and wardrobe scenes and their content steps leave behind for the game scene.
            UsersModel.ResetData();
            SharedModel.ResetData();
            UsersModel.PrepareCurrent(Me, 0);
            UsersModel.PrepareCurrent("Ann Lee", "Designer", "North Studio", string.Empty);
            SharedModel.PrepareEventWith(new StartEventData { _userId = Me, _eventId = EventId, _eventVersion = 1 });
            var wardrobe = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<WardrobeAssetsObject>("Content/Wardrobe");
            Assert.True(Host.FramesUntil(() => wardrobe.IsDone, 5));
            wardrobe.Result.HandleLoaded();
            var localization = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<LocalizationObject>("Content/Localization");
            Assert.True(Host.FramesUntil(() => localization.IsDone, 5));
            localization.Result.HandleLoaded();
            Object.Destroy(Object.FindObjectOfType<LaunchingApp>(true).gameObject);

            UnityEngine.AddressableAssets.Addressables.LoadSceneAsync("Scenes/Game", LoadSceneMode.Additive);
            Assert.True(Host.FramesUntil(() => Shown<ConnectingScreen>(), 5));
            var connectingStart = Time.time;
            Assert.True(Host.FramesUntil(() => Shown<GameplayScreen>(), 600));
            ConnectingSeconds = Time.time - connectingStart;
            StartPosition = CharacterModule.GetMyLocalCharacter().Position;
            // The pointer rests above the horizon, where E and a click meet no floor to walk to.
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height);
            Assert.True(Host.FramesUntil(() => CharacterModule.GetMyLocalCharacter().PhotonView != null, 600));
        }

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>(true);

        /// <summary>The roles that an admin among the other attendees gives me, with a player role command.</summary>
        public static void GiveRoles(long mask) =>
            new OtherAttendee(690).Send(Me, new PlayerRoleCommandData { UserId = Me, PlayerRolesMask = mask });

        public static bool Shown<T>() where T : Component => Object.FindObjectsOfType<T>().Any(c => c.gameObject.activeInHierarchy);

        /// <summary>The errors and exceptions that the game logs while the action runs.</summary>
        public static List<string> Errors(System.Action action)
        {
            var errors = new List<string>();
            Application.LogCallback log = (message, _, type) =>
            {
                if (type == LogType.Exception || type == LogType.Error) errors.Add(message);
            };
            Application.logMessageReceived += log;
            try
            {
                action();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return errors;
        }

        /// <summary>A key pressed for one frame and released on the next.</summary>
        public static void Press(KeyCode key)
        {
            Input.PressKey(key);
            Host.Frame();
            Input.ReleaseKey(key);
            Host.Frame();
        }
    }

    [CollectionDefinition(nameof(GameScene))]
    public class GameSceneCollection : ICollectionFixture<GameScene>
    {
    }
}
