/*
 * Base for popup subviews: they switch input to the Popup UI mode and report true for
 * ToChangeSpinMode.
 */
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.App.Screens.Common
{
    public abstract class BasePopupSubview : BaseAffectsInputSubview
    {
        protected override UiInputMode UiInputMode => UiInputMode.Popup;

        protected override bool ToChangeSpinMode => true;
    }
}
