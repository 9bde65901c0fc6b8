/*
 * Button item whose click forwards a jump press to the joystick handler currently held by
 * InputModule.
 */
using SelviVio.Libs.InputLib.Modules.Input.Model.Interfaces;
using PrinoNo.UILib.Components.Buttons;

namespace SelviVio.Libs.InputLib.Modules.Input.Components
{
    public class JumpButtonItem : BaseButtonItem
    {
        private static IJoystickHandler Handler => InputModule.HandlerOfJoystick;

        protected override void HandleClick() => Handler.HandleJumpPressed();
    }
}
