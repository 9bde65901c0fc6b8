/*
 * HUD subview base that registers under the Hud input mode, leaves spin mode alone, and overrides
 * key handling to do nothing, so Escape never hides it.
 */
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.App.Screens.Common
{
    public abstract class BaseHudSubview : BaseAffectsInputSubview
    {
        protected override UiInputMode UiInputMode => UiInputMode.Hud;
        protected override bool ToChangeSpinMode => false;

        protected override void ProcessKeysInput()
        {
        }
    }
}
