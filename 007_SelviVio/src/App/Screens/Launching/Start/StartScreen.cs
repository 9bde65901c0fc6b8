/*
 * First launching screen: it shows a full loader, subscribes to the launcher's data, network-fail
 * and update events, then starts the launch. Loaded data applies its localizations and moves on to
 * language selection, while a network fail offers a retry through RestoreLaunching.
 */
using SelviVio.App.Modules.Launcher;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Launching.SelectLanguage;
using SelviVio.Core.Modules.Localization;
using UnityEngine;

namespace SelviVio.App.Screens.Launching.Start
{
    public class StartScreen : BaseLaunchingScreen
    {
        #region Unity lifecycle
        private void Start()
        {
            Loading.Show("cmn.Loading...", 5f, LoadingPopupSubview.Mode.Full);
            LauncherModule.OnLaunchingDataLoaded += LaunchingDataHandler;
            LauncherModule.OnNetworkFail += NetworkFailHandler;
            LauncherModule.OnNeedUpdateApp += ShowNeedUpdatePopup;
            // Handlers are attached before Launch so none of the three events can be raised before
            // a listener exists.
            LauncherModule.Launch();
        }
        #endregion Unity lifecycle

        #region Private
        private void LaunchingDataHandler()
        {
            // Localizations are applied before the next screen opens, so it appears with the
            // loaded texts.
            LocalizationModule.ChangeLocalizations(LauncherModule.LaunchingData.Localizations);
            Loading.Hide();
            this.Go<SelectLanguageScreen>();
        }

        private static void NetworkFailHandler()
        {
            Message.Show("cmn.NetworkError", "TryAgain", LauncherModule.RestoreLaunching);
        }
        #endregion Private
    }
}
