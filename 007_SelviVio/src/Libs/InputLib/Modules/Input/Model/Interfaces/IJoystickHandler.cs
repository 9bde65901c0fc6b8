namespace SelviVio.Libs.InputLib.Modules.Input.Model.Interfaces
{
    /// <summary>
    /// Receives the on-screen joystick and buttons.
    /// </summary>
    public interface IJoystickHandler
    {
        void HandleJumpPressed();

        void SetAngleSpeedRaw(float value);

        void SetMovingForwardFactor(float value);

        void SetMovingRightFactor(float value);

        void SetSpeedBoost(bool value);
    }
}
