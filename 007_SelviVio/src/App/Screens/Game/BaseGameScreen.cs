/*
 * Empty abstract base that gives game screens a screen base typed on GameApp.
 */
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common;

namespace SelviVio.App.Screens.Game
{
    public abstract class BaseGameScreen : BaseSelviVioScreen<GameApp>
    {
    }
}
