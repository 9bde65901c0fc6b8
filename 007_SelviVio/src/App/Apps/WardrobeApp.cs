/*
 * Wardrobe stage: PrepareApp sets the debug level, and LaunchApp hides the shared loading popup
 * and opens the wardrobe screen.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Wardrobe.Wardrobe;
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Screens.ScreensManager;

namespace SelviVio.App.Apps
{
    public class WardrobeApp : BaseSelviVioApp
    {
        protected override void PrepareApp()
        {
            SetDebugLevel();
        }

        protected override void LaunchApp()
        {
            Loading.Hide();
            ScreensManager.Show<WardrobeScreen>();
        }
    }
}
