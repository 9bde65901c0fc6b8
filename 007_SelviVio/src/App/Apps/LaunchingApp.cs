/*
 * Launching stage: sets the debug level and opens the start screen. FinishApp hides its screens
 * and raises OnFinished.
 */
using System;
using SelviVio.App.Screens.Launching.Start;
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Screens.ScreensManager;

namespace SelviVio.App.Apps
{
    public class LaunchingApp : BaseSelviVioApp
    {
        // Events

        public static event Action OnFinished = () => { };

        // Static API

        public static void FinishApp()
        {
            GetScreensManager<LaunchingApp>().HideAll();
            OnFinished();
        }

        // Life cycle

        protected override void PrepareApp()
        {
            SetDebugLevel();
        }

        protected override void LaunchApp()
        {
            ScreensManager.Show<StartScreen>();
        }
    }
}
