/*
 * Top-level app that sets up the platform, services, modules and handlers, then activates the
 * launching app. It reacts to launch completion, content failures, event settings, sanctions,
 * duplicate users and player limits. When launching finishes, it registers event localization,
 * prepares the current user, destroys the launching app and loads content into the next scene.
 * Quitting goes through ProcessQuiting, which sends the exit message, leaves the room, then
 * disconnects and quits after fixed delays.
 */
using System;
using SelviVio.App.Screens.Common.Popups;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Services.Content;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Utils;
using PrinoNo.CoreLib.Utils.UnityBased;
using Localize = SelviVio.App.Constants.LocalizationIds;

namespace SelviVio.App.Apps
{
    public class ParentApp : BaseSelviVioApp
    {
        /// <summary>
        /// Delays in seconds, each counted from the call that schedules it. The disconnect at 3.5
        /// comes before the quit at 4.5, and 30 is the fallback quit after a forced-exit message.
        /// </summary>
        private const float DelayDisconnectAll = 3.5f;
        private const float DelayQuit = 4.5f;
        private const float DelayForceQuit = 30;

        private const int MinScreenSize = 768;
        private const int MaxScreenSize = 1080;
        private const string ResolutionText = "{0} x {1}";

        [SerializeField] private LaunchingApp _launchingApp;

        private static LaunchingApp LaunchingApp { get; set; }
        private static ParentApp Instance { get; set; }

        private static bool LastIsUnderSanctions { get; set; }
        private static bool WasEventSettingsReceived { get; set; }
        private static bool WasMaxPlayersChecked { get; set; }

        private static StartEventData StartEventData => SharedModel.StartEventData;
        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>();
        private static EventSettingsData EventSettings => SharedModel.GetOrInitServer<EventSettingsData>();

        // Static API

        public static void ProcessQuiting()
        {
            // Instance hosts both delayed calls, so this needs PrepareApp to have run.
            Loading.Show(Localize.Quiting, waitingTime: 5f, mode: LoadingPopupSubview.Mode.Full);
            CommunicationSystem.SendExitGame();
            NetworkService.LeaveRoomIfCan();
            CoroutinesUtil.CallAfter(DelayDisconnectAll, Instance, CommunicationSystem.DisconnectAll);
            CoroutinesUtil.CallAfter(DelayQuit, Instance, Application.Quit);
        }

        // Life cycle

        protected override void PrepareApp()
        {
            // These two statics are set first because InitHandlers and the quit helpers read them.
            LaunchingApp = _launchingApp;
            Instance = this;

            InitDebugger();
            InitApp();
            PrepareServices();
            PrepareModules();
            ApplyGameSettings();
            InitHandlers();
        }

        protected override void LaunchApp()
        {
            LaunchingApp.gameObject.SetActive(true);
        }

        // Inner settings

        private static void InitApp()
        {
            // Frame rate is capped at 30 only outside the editor; mobile builds also keep the
            // screen from sleeping.
            if (!Application.isEditor)
                Application.targetFrameRate = 30;
            
            if (ApplicationUtil.IsMobileCompilationPlatform)
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        private static void PrepareServices()
        {
            ContentService.Init();
            ServerService.Init();
            ServerService.RequestServerTime();
        }

        private static void PrepareModules()
        {
            LocalizationModule.Init();
            ResolutionsModule.Init(
                GameSettings.LastResolution, 
                MinScreenSize, 
                MaxScreenSize, 
                ResolutionText
            );
            InputModule.ChangeRotateSensitivity(GameSettings.RotateSensitivity);
        }

        private static void InitHandlers()
        {
            Application.lowMemory += () => { Resources.UnloadUnusedAssets(); };
            ContentService.OnLoadingFail += ContentLoadingFailHandler;
            NetworkService.OnNumPlayersInGame += ProcessMaxPlayersIfNeed;
            CommunicationSystem.OnDuplicateUsersDetected += DuplicateUsersHandler;
            LaunchingApp.OnFinished += HandleLaunchingAppFinished;

            SharedModel.DataEvents.AddHandler<EventSettingsData>(EventSettingsHandler);
            SharedModel.DataEvents.AddHandler<SanctionsData>(SanctionsHandler);
            LocalModel.DataEvents.AddHandler<GameSettingsData>(GameSettingsHandler);
        }

        // Handlers

        private static void HandleLaunchingAppFinished()
        {
            // StartEventData must be filled before launching finishes: its localization names,
            // user id and roles mask are read here.
            LocalizationModule.AddLocalization(StartEventData._eventLocalizationNames);
            UsersModel.PrepareCurrent(StartEventData._userId, StartEventData._userPlayerRolesMask);

            Loading.Show(Localize.Loading, waitingTime: 5f, mode: LoadingPopupSubview.Mode.Full);
            Destroy(LaunchingApp.gameObject);

            LoadContentToNextScene();
        }

        private static void ContentLoadingFailHandler()
        {
            // Pressing the try-again button shows the content popup again and resumes the
            // interrupted load.
            Message.Show(Localize.LowInternet, Localize.TryAgain, RestoreLoading);
        }

        private static void DuplicateUsersHandler()
        {
            QuitWith(Localize.DuplicateUsers);
        }

        private static void RestoreLoading()
        {
            ShowContentPopup();
            ContentService.ResumeLoading();
        }

        private static void EventSettingsHandler(EventSettingsData data)
        {
            // A version that differs from the one in StartEventData only shows a message whose
            // confirmation quits. Handling still goes on, so the player-limit check below still
            // runs.
            if (data.EventVersion != StartEventData._eventVersion)
                Message.Show(Localize.EventVersionUpdated, Localize.Cool, Application.Quit);

            WasEventSettingsReceived = true;
            ProcessMaxPlayersIfNeed();
        }

        private static void ProcessMaxPlayersIfNeed()
        {
            // Runs at most once, and only after event settings have arrived and the player count
            // is above zero. Both the settings handler and the player-count event call it, so
            // whichever comes second does the check. Example: MaxPlayers 40 with 41 players gives
            // the limit message, while 40 passes; the flag is set either way.
            if (!WasMaxPlayersChecked && WasEventSettingsReceived && 0 < NetworkService.NumPlayersInGame)
            {
                if (NetworkService.NumPlayersInGame > EventSettings.MaxPlayers)
                    QuitWith(Localize.LimitUsers);

                WasMaxPlayersChecked = true;
            }
        }

        private static void SanctionsHandler(SanctionsData data)
        {
            // Messages appear only on a change of state. Going from not sanctioned to sanctioned
            // shows the sanctions-on message with today's UTC short date string, going back shows
            // the sanctions-off one, and an unchanged state shows nothing. The stored state is
            // updated only when ToShowMessage is true.
            if (data.ToShowMessage)
            {
                var isUnderSanctions = SharedModel.IsUnderSanctions(UsersModel.CurrentUserId);
                if (isUnderSanctions && !LastIsUnderSanctions)
                {
                    string utcDate = DateTime.UtcNow.ToShortDateString();
                    Message.Show(Localize.SanctionsOn, Localize.Ok, utcDate);
                }
                else if (LastIsUnderSanctions && !isUnderSanctions)
                {
                    Message.Show(Localize.SanctionsOff, Localize.Cool);
                }

                LastIsUnderSanctions = isUnderSanctions;
            }
        }

        private static void GameSettingsHandler(GameSettingsData a)
        {
            ApplyGameSettings();
        }

        // Helpers

        private static void ApplyGameSettings()
        {
            // Runs at start and again whenever GameSettingsData changes: the third-person flag
            // picks the default camera mode, and the rotate sensitivity goes to input.
            CameraMode cameraMode = GameSettings.UseThirdPersonCamera ? CameraMode.ThirdPerson : CameraMode.FirstPerson;
            InputModule.ChangeRotateSensitivity(GameSettings.RotateSensitivity);
            CamerasModule.ChangeDefaultMode(cameraMode);
        }

        private static void QuitWith(string messageId)
        {
            // Ok starts the normal quitting sequence; separately, the app quits after 30 s even if
            // the message is never confirmed.
            Message.Show(messageId, Localize.Ok, ProcessQuiting);
            CoroutinesUtil.CallAfter(DelayForceQuit, Instance, Application.Quit);
        }

        private void InitDebugger()
        {
            SetDebugLevel();
            // Binds show and hide of the debug views to D and Alpha7 at DebugLevel.Low.
            DebugModule.AddShortcutAction(DebugModule.ShowHideDebugViews, DebugLevel.Low, KeyCode.D, KeyCode.Alpha7);
        }
    }
}
