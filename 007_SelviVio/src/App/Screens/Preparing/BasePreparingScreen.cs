/*
 * Empty base that ties preparing screens to PreparingApp.
 */
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common;

namespace SelviVio.App.Screens.Preparing
{
    public abstract class BasePreparingScreen : BaseSelviVioScreen<PreparingApp>
    {
    }
}
