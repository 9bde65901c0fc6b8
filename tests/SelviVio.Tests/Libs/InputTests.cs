/*
 * Checks the input module's static state: keyboard and joystick movement, turning and jump events
 * under stacked UI layers, how the UI mode and spin mode are chosen from layers pushed per
 * GameObject, and counted blockers of character spinning. The first test builds the module inside
 * Host and runs frames. The other two only call static push, pop and register methods.
 */
using System;
using PrinoNo.AssFramework.App.Modules.Config;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Configs;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.Libs
{
    public class InputTests
    {
        public InputTests() => World.Clear();

        [Fact]
        public void KeysMoveAndTurnInTheHudAndJumpComesFromKeysAndJoystick()
        {
            // Platform values and a config with move speed 3 are set before the module is built;
            // forward speed is later expected to reach that 3.
            InputModule.InitPlatformValues(new InputModule.PlatformSpecificValues());
            ConfigModule.UpdateConfig(new InputConfig { _moveSpeed = 3f });
            Host.Build(() => World.Add<InputModule>());
            var hud = new GameObject("hud");
            var popup = new GameObject("popup");
            var jumps = 0;
            Action jump = () => jumps++;
            InputModule.OnWantJump += jump;
            InputModule.PushToUiList(hud, UiInputMode.Hud);
            try
            {
                Input.PressKey(KeyCode.W);
                Input.PressKey(KeyCode.D);
                // Speed is polled over up to 60 frames, since it need not reach 3 on the first
                // frame.
                Assert.True(Host.FramesUntil(() => InputModule.MoveSpeedForward >= 3f, 60));
                Assert.True(InputModule.AngleSpeed > 0f);
                // Walking with W, without a run key, is expected not to count as running speed.
                Assert.False(InputModule.IsRunningMoveSpeed);

                // A popup above the HUD stops turning by keys; walking goes on.
                InputModule.PushToUiList(popup, UiInputMode.Popup);
                Assert.True(Host.FramesUntil(() => InputModule.AngleSpeed == 0f, 60));
                Assert.Equal(3f, InputModule.MoveSpeedForward);

                Input.PressKey(KeyCode.Space);
                Host.Frame();
                // One jump comes from the Space frame and one from the joystick handler, so the
                // subscribed counter reaches two.
                InputModule.HandlerOfJoystick.HandleJumpPressed();
                Assert.Equal(2, jumps);
            }
            finally
            {
                // Keys are released and a frame runs so nothing stays held. The handler and both
                // layers are then removed from the static module, so later tests start without
                // them.
                Input.ReleaseKey(KeyCode.W);
                Input.ReleaseKey(KeyCode.D);
                Input.ReleaseKey(KeyCode.Space);
                Host.Frame();
                InputModule.OnWantJump -= jump;
                InputModule.PopFromUiList(hud);
                InputModule.PopFromUiList(popup);
            }
        }

        [Fact]
        public void TheHighestUiLayerAndSpinModeWinAndNormalIsLeftWhenAllClose()
        {
            var hud = new GameObject("hud");
            var middle = new GameObject("middle");
            var gameplay = new GameObject("gameplay");
            var selfie = new GameObject("selfie");

            InputModule.PushToUiList(middle, UiInputMode.Middle);
            InputModule.PushToUiList(hud, UiInputMode.Hud);
            InputModule.PushToUiList(hud, UiInputMode.Hud);
            // Middle was pushed before Hud, and Hud twice, yet Middle is the mode: the higher
            // layer wins whatever the push order.
            Assert.Equal(UiInputMode.Middle, InputModule.UiInputMode);
            Assert.True(InputModule.IsHudOrMiddleUiMode);
            InputModule.PopFromUiList(middle);
            Assert.True(InputModule.IsHudUiMode);
            // One pop clears hud even though it was pushed twice, which leaves Normal.
            InputModule.PopFromUiList(hud);
            Assert.Equal(UiInputMode.Normal, InputModule.UiInputMode);

            // The gameplay screen spins the head, the selfie the hand, and a popup claims None.
            InputModule.PushToSpinModeList(gameplay, SpinMode.Head);
            InputModule.PushToSpinModeList(selfie, SpinMode.Hand);
            Assert.Equal(SpinMode.Hand, InputModule.SpinMode);
            InputModule.PopFromSpinModeList(selfie);
            InputModule.PushToSpinModeList(hud, SpinMode.None);
            Assert.Equal(SpinMode.None, InputModule.SpinMode);
            InputModule.PopFromSpinModeList(hud);
            // Removing the None layer falls back to the remaining Head layer.
            Assert.Equal(SpinMode.Head, InputModule.SpinMode);
            InputModule.PopFromSpinModeList(gameplay);
            // With no spin layers left, the mode returns to Normal.
            Assert.Equal(SpinMode.Normal, InputModule.SpinMode);
        }

        [Fact]
        public void OneUnregisterLiftsABlockerRegisteredTwice()
        {
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);
            InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
            // Sit was registered twice but is lifted by a single unregister; Eye still blocks, so
            // spinning stays off.
            Assert.False(InputModule.CanSpinCharacter);
            InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);
            Assert.True(InputModule.CanSpinCharacter);
        }
    }
}
