/*
 * Tests boot and the launch settings. A settings text names the download page, the accepted
 * versions, the languages and the options. Each test starts the launch, sometimes with its own
 * settings, and checks the screen shown, the version gate, the offered languages, the network
 * retry and the debug-view shortcut. The version tests rely on the app showing "v. 3.54.2": a list
 * with 3.54.2 lets the app go on, and a list without it shows the update message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.AssFramework.App.Modules.Debug.Components;
using SelviVio.App.Apps;
using SelviVio.App.Modules.Launcher;
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.SelectLanguage;
using SelviVio.App.Screens.Launching.Start;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.Localization.Components.Helpers;
using SelviVio.Core.Services.Server;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.AppLaunch
{
    /// <summary>Boot, the launch settings with their version gate, the language and the debug views.</summary>
    public class StartTests : IDisposable
    {
        /// <summary>The player's settings file with other versions, languages and options.</summary>
        private static string Settings(string versions, string languages = "English", string options = "0\t0") =>
            $"https://app-host.example/download\n{versions}\n{languages}\n{options}\n50\t20\t100\t50\t100\t100\n0\t0\t0\t0\t0\t0\t0\t0\t0\t0\n";

        /// <summary>
        /// Every test gets a new instance, so each one starts from a cleared world and ends in
        /// Dispose with Launch.Stop.
        /// </summary>
        public StartTests() => World.Clear();

        public void Dispose() => Launch.Stop();

        [Fact]
        public void BootActivatesTheLaunchingAppAndLearnsTheServerTime()
        {
            // Without an argument, the default settings are used; their languages appear in the
            // dropdown test below.
            Launch.Start();

            Assert.True(Object.FindObjectOfType<LaunchingApp>().gameObject.activeSelf);
            Assert.Equal("SelectLanguageScreen", Launch.Shown());
            // Boot sets the target frame rate to 30.
            Assert.Equal(30, Application.targetFrameRate);
            Assert.True(ServerService.WasServerTimeReceived);
            Assert.Equal("OK", LocalizationModule.GetLocalizationFor("cmn.Ok"));
        }

        [Fact]
        public void AnAcceptedVersionGoesOnWithTheSettingsLanguagesAndOptions()
        {
            // 3.54.2 is in the list, so the gate passes. With options "1\t0" instead of the
            // default "0\t0", DisableFb is expected to be set.
            Launch.Start(Settings("3.50.0\t3.54.2", "English\tDeutsch", "1\t0"));

            Assert.Equal("SelectLanguageScreen", Launch.Shown());
            Assert.True(LauncherModule.IsAppActual);
            Assert.Equal(new List<string> { "English", "Deutsch" }, LocalizationModule.Localizations);
            Assert.True(LauncherModule.LaunchingData.DisableFb);
        }

        [Fact]
        public void AnUnlistedVersionIsSentToTheStoreWhetherItStartsOrJoins()
        {
            var opened = new List<string>();
            Action<string> open = opened.Add;
            Host.UrlOpened += open;
            try
            {
                // Neither listed version is 3.54.2, so the update message appears at start.
                Launch.Start(Settings("3.50.0\t3.54.1"));
                Assert.Equal("Need Update Application", Launch.Message);

                // Return closes the message without its button: the app goes on, but may not join.
                Launch.Run("key Return", "click SelectLanguageScreen._buttonNext", "click WelcomeScreen._buttonAsGuest", "click EventItem#1._buttonGo");
                // Trying to join an event brings the update message back, so an old version can
                // browse but cannot join.
                Assert.Equal("Need Update Application", Launch.Message);
                // Nothing is opened and no quit happens until the message's own button is clicked.
                Assert.Empty(opened);
                Assert.False(Host.QuitRequested);
                Assert.NotNull(Launch.Shown<EventsScreen>());

                // The OK button opens the first settings line and asks the host to quit, as the
                // checks after finally show.
                Launch.Run("click MessagePopupSubview._buttonOk");
            }
            finally
            {
                Host.UrlOpened -= open;
            }

            Assert.Equal(new[] { "https://app-host.example/download" }, opened);
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void AFailedDownloadOfTheSettingsIsRetriedFromTheMessage()
        {
            // An empty settings text counts as a failed download: the network message shows, and
            // the start screen stays.
            Launch.Start(string.Empty);
            Assert.Equal("Network error.", Launch.Message);
            Assert.NotNull(Launch.Shown<StartScreen>());

            // The next download serves valid settings, and the message's OK retries it.
            Launch.ServeSettings(Settings("3.54.2"));
            Launch.Run("click MessagePopupSubview._buttonOk");

            Assert.Equal("SelectLanguageScreen", Launch.Shown());
        }

        [Fact]
        public void TheSettingsLanguagesAreOfferedAndTheChosenOneIsShownOnTheNextScreens()
        {
            Launch.Start();
            // The dropdown is a private field read through Get; the default settings offer two
            // languages.
            var dropdown = (TMP_Dropdown)Object.FindObjectOfType<LocalizationDropdownHelper>().Get("_dropdown");
            Assert.Equal(new[] { "English", "Українська" }, dropdown.options.Select(o => o.text));
            Assert.Equal("v. 3.54.2", Launch.Text(Launch.Shown<SelectLanguageScreen>(), "_textVersions"));

            // "choose ... 1" picks the second language before moving on as a guest.
            Launch.Run("choose LocalizationDropdownHelper._dropdown 1", "click SelectLanguageScreen._buttonNext", "click WelcomeScreen._buttonAsGuest");

            Assert.Equal(1, LocalizationModule.CurrentLocalizationId);
            // The events screen's back text uses the chosen language, which confirms the change
            // reaches later screens.
            Assert.Equal("Назад", Launch.Text(Launch.Shown<EventsScreen>(), "_textBack"));
        }

        [Fact]
        public void DAnd7TogetherShowAndHideTheDebugViews()
        {
            Launch.Start();
            // The true argument also finds inactive objects, which is needed because the fps view
            // starts hidden.
            var fps = Object.FindObjectOfType<FpsHelper>(true).gameObject;

            // The same chord is pressed twice: the first press shows the views, and the second
            // hides them.
            foreach (var shown in new[] { true, false })
            {
                Input.PressKey(KeyCode.D);
                Input.PressKey(KeyCode.Alpha7);
                // Both keys are held during one frame so the shortcut sees them together.
                Host.Frame();
                Input.ReleaseKey(KeyCode.D);
                Input.ReleaseKey(KeyCode.Alpha7);
                // Extra frames pass after release before the state is checked.
                Host.Frames(40);
                Assert.Equal(shown, fps.activeSelf);
            }
            Assert.StartsWith("fps: ", ((TMP_Text)fps.GetComponent<FpsHelper>().Get("_textFps")).text);
        }
    }
}
