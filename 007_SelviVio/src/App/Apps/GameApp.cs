/*
 * Runs the in-game scene. PrepareApp sets the debug level, then starts the network, voice and
 * world modules, the communication system and the handlers, in that order; LaunchApp hides the
 * loading popup and opens the connecting screen. The gameplay, chat and admin screens are shown or
 * hidden as a set: hidden on entering the wardrobe or drone camera, and shown again on leaving
 * either. A loading popup follows the addressables loading state, and Tab toggles the drone camera
 * for players holding the configured role.
 */
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Launcher;
using SelviVio.App.Modules.World;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Game.Admin;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Connecting;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using PrinoNo.AddressablesLib.Model;
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Screens.ScreensManager;
using PrinoNo.EnumLib.Model.Interfaces;
using UnityEngine;
using Localize = SelviVio.App.Constants.LocalizationIds;

namespace SelviVio.App.Apps
{
    public class GameApp : BaseSelviVioApp, IWithEnumAttributes
    {
        /// <summary>
        /// Role id required for the drone toggle; it defaults to 1 and can be changed in the
        /// inspector.
        /// </summary>
        [PlayerRoleEnum]
        [SerializeField] private int _dronePlayerRoleId = 1;

        // Static API

        public static void ShowGameScreens()
        {
            var screensManager = GetScreensManager<GameApp>();
            // Everything is hidden first, so the three screens below are the only ones left open,
            // whatever was showing before.
            screensManager.HideAll();

            screensManager.Show<GameplayScreen>();
            screensManager.Show<ChatScreen>();
            screensManager.Show<AdminScreen>();
        }

        // Life cycle

        protected override void PrepareApp()
        {
            SetDebugLevel();
            InitModules();
            InitSystems();
            InitHandlers();
        }

        protected override void LaunchApp()
        {
            Loading.Hide();
            ScreensManager.Show<ConnectingScreen>();
        }

        // Inner settings

        private static void HideGameScreens()
        {
            GetScreensManager<GameApp>().HideAll();
        }

        private static void InitModules()
        {
            NetworkService.Init();
            // Voice setup reads the platform values from the launcher module's launching data, so
            // that data has to be set before this scene prepares.
            VoiceService.Init(LauncherModule.LaunchingData.VoicePlatformValues);
            WorldModule.Init();
        }

        private static void InitSystems()
        {
            CommunicationSystem.Init();
        }

        private static void InitHandlers()
        {
            AddressablesLoaderModel.OnLoadingStateChanged += LoadingStateChangedHandler;
            WardrobeModule.OnEnterWardrobeMode += HideGameScreens;
            WardrobeModule.OnExitWardrobeMode += ExitWardrobeHandler;
        }

        // Handlers

        private static void LoadingStateChangedHandler()
        {
            // Reads IsLoading at call time: true shows the popup, false hides it.
            if (AddressablesLoaderModel.IsLoading)
                Loading.Show(Localize.Loading, waitingTime: 5f, mode: LoadingPopupSubview.Mode.Full);
            else
                Loading.Hide();
        }

        private static void ExitWardrobeHandler(AvatarCustomizationData data)
        {
            // The chosen customization is stored on the current avatar and shown on the local
            // character. The updated avatar is then sent out, and only after that do the game
            // screens come back.
            UsersModel.CurrentAvatar.Data.ConvertFrom(data);
            CharacterModule.GetMyLocalCharacter().UpdateAvatarView(data);
            CommunicationSystem.SendSessionUser(UsersModel.CurrentAvatar);
            ShowGameScreens();
        }

        private void Update()
        {
            // Tab is ignored unless input is in HUD UI mode.
            if (InputModule.IsHudUiMode && Input.GetKeyDown(KeyCode.Tab))
            {
                HandleSwitchDroneMode();
            }
        }

        private void HandleSwitchDroneMode()
        {
            // Players without the drone role get no effect. For the others, each press flips
            // between the drone and default cameras and hides or shows the game screens to match.
            if (UsersModel.HasCurrentPlayerRole(_dronePlayerRoleId))
            {
                if (CamerasModule.IsDroneMode)
                {
                    CamerasModule.ChangeCurrentModeToDefault();
                    ShowGameScreens();
                }
                else
                {
                    CamerasModule.ChangeCurrentMode(CameraMode.Drone);
                    HideGameScreens();
                }
            }
        }
    }
}
