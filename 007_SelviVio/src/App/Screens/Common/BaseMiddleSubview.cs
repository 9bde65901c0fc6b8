/*
 * Middle-layer subview base that registers under the Middle input mode, leaves spin mode alone,
 * and keeps the inherited Escape-to-hide handling.
 */
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.App.Screens.Common
{
    public abstract class BaseMiddleSubview : BaseAffectsInputSubview
    {
        protected override UiInputMode UiInputMode => UiInputMode.Middle;
        protected override bool ToChangeSpinMode => false;
    }
}
