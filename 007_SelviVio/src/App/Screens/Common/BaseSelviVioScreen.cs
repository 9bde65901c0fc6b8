/*
 * Screen base that resolves its screens manager from BaseApp by the app type T, so each screen
 * uses the manager of the app class it is declared for.
 */
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Screens;
using PrinoNo.AssFramework.App.Screens.ScreensManager;

namespace SelviVio.App.Screens.Common
{
    public abstract class BaseSelviVioScreen<T> : BaseScreen where T : BaseApp
    {
        protected override IScreensManager ScreensManager => BaseApp.GetScreensManager<T>();
    }
}
