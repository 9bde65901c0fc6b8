/*
 * Base for top-level subviews: they switch input to the Top UI mode and report true for
 * ToChangeSpinMode.
 */
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.App.Screens.Common
{
    public abstract class BaseTopSubview : BaseAffectsInputSubview
    {
        protected override UiInputMode UiInputMode => UiInputMode.Top;

        protected override bool ToChangeSpinMode => true;
    }
}
