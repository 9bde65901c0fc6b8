/*
 * Starts the app by downloading the launching data text and parsing it into LaunchingData. It then
 * applies the debug and input settings from that data, checks whether the running app version is
 * listed, and raises events for each outcome. The pending download is remembered until it
 * succeeds, so RestoreLaunching can repeat the same URL with the same callback after
 * OnNetworkFail.
 */
using System;
using System.Linq;
using SelviVio.App.Modules.Launcher.Model.Data;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Modules.Loadings;
using SelviVio.Libs.InputLib.Modules.Input;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.Core.Modules;
using UnityEngine.Networking;

namespace SelviVio.App.Modules.Launcher
{
    public class LauncherModule : BaseMonoModule<LauncherModule>
    {
        public static LaunchingData LaunchingData { get; private set; }
        public static bool IsAppActual { get; private set; }

        public static event Action OnLaunchingDataLoaded = () => { };
        public static event Action OnNetworkFail = () => { };
        public static event Action OnNeedUpdateApp = () => { };

        private static DownloadProcessData _downloadProcess;

        public static void Launch()
        {
            LoadLaunchingData();
        }
        
        public static void RestoreLaunching()
        {
            // _downloadProcess is cleared only on success, so after a failure it still holds the
            // request to retry.
            if (_downloadProcess != null)
            {
                StartDownloading(_downloadProcess);   
            }
        }

        public static void PrepareLaunchEvent(StartEventData data)
        {
            // The event is prepared first, and then the shared, activities and users models are
            // reset in this order.
            SelviVio.Core.Model.Shared.SharedModel.PrepareEventWith(data);

            Core.Model.Shared.SharedModel.ResetData();
            Core.Model.Activities.ActivitiesModel.ResetData();
            Core.Model.Users.UsersModel.ResetData();
        }

        private static void LoadLaunchingData()
        {
            StartDownloading(Urls.LaunchingDataUrl, handler =>
            {
                LaunchingData = new LaunchingData(handler.text);
                
                // Debug and input settings are applied before HandleLaunchingData raises any
                // event.
                DebugModule.SetSpecialLog(LaunchingData.UseSpecialLog);
                InputModule.InitPlatformValues(LaunchingData.InputPlatformValues);
                
                HandleLaunchingData();
            });
        }

        private static void HandleLaunchingData()
        {
            // This is an exact string match of the running version against the downloaded list.
            IsAppActual = LaunchingData.AppVersions.Contains(Values.AppVersion);
            
            // OnLaunchingDataLoaded fires before OnNeedUpdateApp, with IsAppActual already set.
            OnLaunchingDataLoaded.Invoke();
            if (!IsAppActual)
            {
                OnNeedUpdateApp.Invoke();
            }
        }

        private static void StartDownloading(string url, Action<DownloadHandler> onSuccess)
        {
            StartDownloading(new DownloadProcessData(url, onSuccess));
        }

        private static void StartDownloading(DownloadProcessData downloadProcess)
        {
            _downloadProcess = downloadProcess;
            LoadingsModule.Load(downloadProcess.Url, null, handler =>
            {
                // The stored process is cleared before the callback runs, so a later
                // RestoreLaunching does nothing.
                _downloadProcess = null;
                downloadProcess.OnSuccessData?.Invoke(handler);
            }, DispatchNetworkFail);
        }

        private static void DispatchNetworkFail()
        {
            OnNetworkFail.Invoke();
        }
    }
}
