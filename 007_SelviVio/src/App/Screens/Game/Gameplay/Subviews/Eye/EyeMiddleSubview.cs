/*
 * When disabled, the eye-mode subview resets input angles, drops its eye spin-character blocker
 * and returns the camera to its default mode.
 */
using SelviVio.App.Screens.Common;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.Cameras;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Eye
{
    public class EyeMiddleSubview : BaseMiddleSubview
    {
        protected override void OnDisable()
        {
            base.OnDisable();
            InputModule.ResetAngles();
            InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);
            CamerasModule.ChangeCurrentModeToDefault();
        }
    }
}
