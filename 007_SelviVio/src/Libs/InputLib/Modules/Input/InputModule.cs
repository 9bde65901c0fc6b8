/*
 * Collects keyboard, mouse, touch and joystick input each frame and turns it into smoothed
 * movement speeds, spin rates, spin deltas, zoom and one-frame user-action flags, which it exposes
 * as static properties and events. Update first runs the platform input chosen at startup (desktop
 * or mobile), which writes raw values into shared static fields; it then feeds those values
 * through Smoother and DeltaSmoother instances and refreshes the action flags. The UI mode and the
 * spin mode each come from a list of target/mode pairs that other code pushes and pops, and the
 * highest mode in each list wins. Other code also registers spin blockers and accumulates spin
 * angles here. InitPlatformValues must run before the first Update, because smoothing and drag
 * scaling read PlatformValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Libs.InputLib.Modules.Input.Model.Configs;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using SelviVio.Libs.InputLib.Modules.Input.Model.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;
using CollectionsUtil = PrinoNo.CoreLib.Utils.DotnetOnlyBased.CollectionsUtil;

namespace SelviVio.Libs.InputLib.Modules.Input
{
    using Input = UnityEngine.Input;

    /// <summary>
    /// Every member except Update is static, so all instances share one input state, and the
    /// instance's Update drives the per-frame processing.
    /// </summary>
    public class InputModule : BaseMonoModule<InputModule>
    {
        #region Constants

        /// <summary>
        /// Scale for drag spin: dragging one full screen height gives 360 degrees times sensitivity
        /// and DraggingFactor.
        /// </summary>
        private const float SpinAngleSpeed = 360f;

        // to fix strange behaviour of smoother when value to restore spin changed frequently
        private const float DelayBeforeRestoreSpin = 0.2f;
        /// <summary>
        /// Longest press, in seconds, that still counts as a click or tap; on mobile it is also the
        /// window after a finger change that is used for gaze and restore checks.
        /// </summary>
        private const float MaxClickDuration = 0.2f;

        #endregion

        #region Fields

        /// <summary>
        /// The same target may be pushed several times, and a pop removes all of its entries.
        /// </summary>
        private static readonly List<UiModeAndTarget> UiListItems = new List<UiModeAndTarget>();
        /// <summary>
        /// Spin-mode claims follow the same scheme as the UI list.
        /// </summary>
        private static readonly List<SpinModeAndTarget> SpinModeListItems = new List<SpinModeAndTarget>();

        /// <summary>
        /// Forward and right speeds ease toward the configured speed times the movement factors set
        /// by the keyboard or the joystick handler.
        /// </summary>
        private static readonly Smoother SmootherMoveSpeedForward = new Smoother();
        private static readonly Smoother SmootherMoveSpeedRight = new Smoother();

        /// <summary>
        /// While any blocker is registered, CanSpinCharacter is false.
        /// </summary>
        private static readonly List<SpinCharacterBlocker> SpinCharacterBlockers = new List<SpinCharacterBlocker>();
        private static readonly Smoother SmootherAngleSpeed = new Smoother();
        private static readonly Smoother SmootherRestoreSpinSpeed = new Smoother();
        private static readonly DeltaSmoother SmootherDeltaSpin = new DeltaSmoother();

        /// <summary>
        /// Chosen once when the class is initialised; Update calls it each frame before reading the
        /// raw values it writes.
        /// </summary>
        private static readonly IPlatformInput PlatformInput =
            Application.isMobilePlatform ? new MobilePlatformInput() : new DesktopPlatformInput();

        /// <summary>
        /// Raw turn rate in degrees per second from the keys (plus or minus 90) or the joystick
        /// handler; it is multiplied by RotateFactor and smoothed into AngleSpeed.
        /// </summary>
        private static float _angleSpeedRaw;

        /// <summary>
        /// Raw per-frame spin stored as (pitch, yaw); it is zeroed whenever no drag is active.
        /// </summary>
        private static Vector2 _deltaSpinRaw;

        /// <summary>
        /// Frame numbers of the last key or tap action; UpdateUserAction compares them with the
        /// current frame, so each action flag stays true for one frame only.
        /// </summary>
        private static int _lastUserActionByKeyFrame;
        private static int _lastUserActionByTapFrame;

        /// <summary>
        /// Keys set these to -1, 0 or 1, and the joystick handler may set them too;
        /// UpdateMovingValues scales them by the configured speed.
        /// </summary>
        private static float _movingForwardFactor;
        private static float _movingRightFactor;

        #endregion

        #region Events

        public static event Action OnGamerModeChanged;

        public static event Action OnUserActionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Actions are accepted only in HUD or middle UI mode while the cameras module reports
        /// person mode; both platform inputs check this before stamping an action frame.
        /// </summary>
        public static bool CanUserAction => IsHudOrMiddleUiMode && CamerasModule.IsPersonMode;

        public static bool IsAnyUserAction => IsUserActionByKey || IsUserActionByTap;

        public static bool CanGaze { get; private set; }

        public static float DeltaZoom { get; private set; }

        public static bool IsGamerMode { get; private set; }

        public static bool IsUserActionByKey { get; private set; }

        public static bool IsUserActionByTap { get; private set; }

        public static Vector2 LastPointerPosition { get; private set; }

        #endregion

        #region Methods Public Static

        /// <summary>
        /// Must be called before the first Update, because SetDeltaSpinRaw, UpdateSpinValues and
        /// both smoother types read PlatformValues.
        /// </summary>
        public static void InitPlatformValues(PlatformSpecificValues values)
        {
            PlatformValues = values;
        }
        
        /// <summary>
        /// The cursor lock is refreshed before listeners are notified, so handlers already see the
        /// new lock state.
        /// </summary>
        public static void ChangeIsGamerMode(bool value)
        {
            IsGamerMode = value;
            UpdateCursorLockState();
            OnGamerModeChanged?.Invoke();
        }

        #endregion

        #region Methods Private Static

        private static void DispatchUserActionChanged()
        {
            OnUserActionChanged?.Invoke();
        }

        #endregion

        #region Properties

        public static bool IsHudUiMode => UiInputMode == UiInputMode.Hud;

        public static bool IsHudOrMiddleUiMode => IsHudUiMode || UiInputMode == UiInputMode.Middle;

        public static UiInputMode UiInputMode { get; private set; }

        public static SpinMode SpinMode { get; private set; }

        #endregion

        #region Methods Public Static

        /// <summary>
        /// The effective mode is recomputed at once; UpdateUiInputMode shows how several entries
        /// combine.
        /// </summary>
        public static void PushToUiList(GameObject ui, UiInputMode uiInputMode)
        {
            UiListItems.Add(new UiModeAndTarget(ui, uiInputMode));

            UpdateUiInputMode();
        }

        /// <summary>
        /// Removes every entry for that object, whatever mode it was pushed with, then recomputes
        /// the mode.
        /// </summary>
        public static void PopFromUiList(GameObject ui)
        {
            UiListItems.RemoveAll(i => i.Target == ui);

            UpdateUiInputMode();
        }

        public static void PushToSpinModeList(GameObject target, SpinMode spinMode)
        {
            SpinModeListItems.Add(new SpinModeAndTarget(target, spinMode));

            UpdateUiSpinMode();
        }

        public static void PopFromSpinModeList(GameObject target)
        {
            SpinModeListItems.RemoveAll(i => i.Target == target);

            UpdateUiSpinMode();
        }

        #endregion

        #region Methods Private Static

        private static void UpdateUiInputMode()
        {
            // Max on an enum compares underlying values, so the entry declared latest in
            // UiInputMode wins whatever the push order; an empty list falls back to Normal.
            UiInputMode = UiListItems.Count > 0 ? UiListItems.Select(i => i.Mode).Max() : UiInputMode.Normal;

            // A mode change can lock or unlock the desktop cursor, because locking requires HUD
            // mode.
            UpdateCursorLockState();
        }

        private static void UpdateUiSpinMode()
        {
            // Same rule as the UI list: the highest SpinMode value wins, and Normal is used when
            // the list is empty.
            SpinMode = SpinModeListItems.Count > 0 ? SpinModeListItems.Select(i => i.Mode).Max() : SpinMode.Normal;
        }

        #endregion

        #region Events

        public static event Action OnWantJump;

        #endregion

        #region Properties

        /// <summary>
        /// A single shared handler through which external controls write into the same raw fields
        /// that the keyboard uses.
        /// </summary>
        public static IJoystickHandler HandlerOfJoystick { get; } = new JoystickHandler();

        #endregion

        #region Methods Private Static

        private static void DispatchWantJump()
        {
            OnWantJump?.Invoke();
        }

        #endregion

        #region Properties

        public static bool IsRunningMoveSpeed { get; private set; }

        public static bool IsSpeedBoost { get; private set; }

        /// <summary>
        /// Smoothed values, recomputed in Update from the movement factors.
        /// </summary>
        public static float MoveSpeedForward => SmootherMoveSpeedForward.Value;

        public static float MoveSpeedRight => SmootherMoveSpeedRight.Value;

        #endregion

        #region Methods Public Static

        /// <summary>
        /// Snaps both speeds to zero at once and clears the smoothers' start and target values.
        /// </summary>
        public static void ResetMoveSpeed()
        {
            SmootherMoveSpeedForward.Reset();
            SmootherMoveSpeedRight.Reset();
        }

        #endregion

        #region Properties

        public static bool CanSpinCharacter => SpinCharacterBlockers.Count == 0;

        public static float AngleSpeed => SmootherAngleSpeed.Value;

        public static float RestoreSpinSpeed => SmootherRestoreSpinSpeed.Value;

        public static Vector2 DeltaSpin => SmootherDeltaSpin.Value;

        /// <summary>
        /// Set by the platform input each frame once spin input has been idle long enough; it
        /// drives RestoreSpinSpeed toward RestoreSpinFactor.
        /// </summary>
        public static bool ToRestoreSpin { get; private set; }

        /// <summary>
        /// Accumulated (pitch, yaw) offset, kept within the limits passed to AddAngles.
        /// </summary>
        public static Vector2 SpinAngles { get; private set; }

        #endregion

        #region Methods Public Static

        public static void RegisterSpinCharacterBlocker(SpinCharacterBlocker blocker)
        {
            CollectionsUtil.AddIfNotContains(SpinCharacterBlockers, blocker);
        }

        public static void UnregisterSpinCharacterBlocker(SpinCharacterBlocker blocker)
        {
            SpinCharacterBlockers.Remove(blocker);
        }

        public static void ResetAngles()
        {
            SpinAngles = Vector2.zero;
        }

        public static void ResetAngleY()
        {
            SpinAngles = new Vector2(SpinAngles.x, 0f);
        }

        /// <summary>
        /// Each axis is clamped after adding; for example, x of 20 plus 15 with maxSpin.x of 30
        /// gives 30.
        /// </summary>
        public static void AddAngles(Vector2 deltaAngles, Vector2 maxSpin)
        {
            var result = SpinAngles + deltaAngles;

            result.x = Mathf.Clamp(result.x, -maxSpin.x, maxSpin.x);
            result.y = Mathf.Clamp(result.y, -maxSpin.y, maxSpin.y);

            SpinAngles = result;
        }

        /// <summary>
        /// Returns a per-axis step back toward zero, capped by maxDeltaAngles.
        /// </summary>
        public static Vector2 GetRestoringDeltaAngles(Vector2 maxDeltaAngles)
        {
            var deltaX = GetRestoringDeltaAngle(maxDeltaAngles, 0);
            var deltaY = GetRestoringDeltaAngle(maxDeltaAngles, 1);

            return new Vector2(deltaX, deltaY);
        }
        
        public static void ChangeRotateSensitivity(float value)
        {
            RotateSensitivity = value;
        }

        #endregion

        #region Methods Private Static

        /// <summary>
        /// Steps toward zero without overshooting: angle 10 with max 3 gives -3, angle 2 gives -2,
        /// and angle 0 gives 0, because Min yields 0 even though Mathf.Sign(0) is 1.
        /// </summary>
        private static float GetRestoringDeltaAngle(Vector2 maxDeltaAngles, int axisIndex)
        {
            var angle = SpinAngles[axisIndex];
            var restoringSign = -Mathf.Sign(angle);
            var maxDelta = maxDeltaAngles[axisIndex];
            var restoringDelta = restoringSign * Mathf.Min(maxDelta, Mathf.Abs(angle));

            return restoringDelta;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Looked up from the config module on every access.
        /// </summary>
        private static InputConfig Config => ConfigModule.GetConfig<InputConfig>();

        /// <summary>
        /// Used as the Lerp t between a platform's minimum and maximum sensitivity, so a setting of
        /// 0.5 maps to t = 0.25. RotateSensitivity is 0 until ChangeRotateSensitivity is called,
        /// which gives the minimum.
        /// </summary>
        private static float SqrRotateSensitivity => RotateSensitivity * RotateSensitivity;

        private static float RotateSensitivity { get; set; }

        private static PlatformSpecificValues PlatformValues { get; set; }

        #endregion

        #region Methods Private Static

        private static void ResetDeltaSpinRaw()
        {
            _deltaSpinRaw = Vector2.zero;
        }

        private static void SetDeltaSpinRaw(float sensitivity, float pointerDeltaX, float pointerDeltaY)
        {
            // Dividing by screen height makes the same screen fraction give the same angle; for
            // example, sensitivity 45, DraggingFactor 1 and height 1080 give a factor of 15, so a
            // delta of (1, 2) yields pitch -30 and yaw 15.
            var angleSpeedFactor = sensitivity * SpinAngleSpeed * PlatformValues.DraggingFactor / Screen.height;
            // Upward pointer movement gives negative pitch; x holds pitch and y holds yaw.
            var pitch = -angleSpeedFactor * pointerDeltaY;
            var yaw = angleSpeedFactor * pointerDeltaX;

            _deltaSpinRaw = new Vector2(pitch, yaw);
        }

        private static void SetMovingForwardFactor(float value)
        {
            _movingForwardFactor = value;
        }

        private static void SetMovingRightFactor(float value)
        {
            _movingRightFactor = value;
        }

        private static void SetSpeedBoost(bool value)
        {
            IsSpeedBoost = value;
        }

        private static void UpdateCursorLockState()
        {
            if (!Application.isMobilePlatform)
            {
                // The cursor is locked only in gamer mode with pure HUD mode; any other UI mode
                // frees it, and on mobile it is left untouched.
                Cursor.lockState = IsGamerMode && IsHudUiMode ? CursorLockMode.Locked : CursorLockMode.None;
            }
        }

        private static void UpdateMovingValues()
        {
            // Boost swaps in the boosted speed; for example, 9 with a forward factor of 1 targets
            // 9.
            var moveSpeed = IsSpeedBoost ? Config._boostedSpeed : Config._moveSpeed;
            var runningSpeed = Config._minRunningSpeed;

            SmootherMoveSpeedForward.SmoothTo(moveSpeed * _movingForwardFactor);
            SmootherMoveSpeedRight.SmoothTo(moveSpeed * _movingRightFactor);
            // Reads this frame's smoothed values; with the InputConfig defaults (3, boost 9,
            // running at 5), only boosted movement reaches running speed.
            IsRunningMoveSpeed = Mathf.Abs(MoveSpeedForward) >= runningSpeed || Mathf.Abs(MoveSpeedRight) >= runningSpeed;
        }

        private static void UpdateSpinValues()
        {
            SmootherAngleSpeed.SmoothTo(_angleSpeedRaw * PlatformValues.RotateFactor);
            // Ramps toward RestoreSpinFactor while restoring and back to 0 otherwise.
            SmootherRestoreSpinSpeed.SmoothTo(ToRestoreSpin ? PlatformValues.RestoreSpinFactor : 0f);
            SmootherDeltaSpin.SmoothTo(_deltaSpinRaw);
        }

        private static void UpdateUserAction()
        {
            // The platform input stamps frames earlier in the same Update, so the flags see this
            // frame's actions; they drop the next frame, and the event fires on both the rising
            // and falling edge.
            var wasAnyUserAction = IsAnyUserAction;

            IsUserActionByKey = _lastUserActionByKeyFrame == Time.frameCount;
            IsUserActionByTap = _lastUserActionByTapFrame == Time.frameCount;

            if (IsAnyUserAction != wasAnyUserAction)
            {
                DispatchUserActionChanged();
            }
        }

        private static void UpdateUserActionByKeyFrame()
        {
            _lastUserActionByKeyFrame = Time.frameCount;
        }

        private static void UpdateUserActionByTapFrame()
        {
            _lastUserActionByTapFrame = Time.frameCount;
        }

        /// <summary>
        /// The order matters: raw input is written first, then it is smoothed, then the action
        /// flags are derived from the frames stamped above.
        /// </summary>
        private void Update()
        {
            PlatformInput.PlatformSpecificUpdate();
            UpdateMovingValues();
            UpdateSpinValues();
            UpdateUserAction();
        }

        #endregion

        #region Nested

        private class SpinModeAndTarget
        {
            #region Properties

            public GameObject Target { get; }

            public SpinMode Mode { get; }

            #endregion

            #region Constructors

            public SpinModeAndTarget(GameObject target, SpinMode mode)
            {
                Target = target;
                Mode = mode;
            }

            #endregion
        }

        private class UiModeAndTarget
        {
            #region Properties

            public GameObject Target { get; }

            public UiInputMode Mode { get; }

            #endregion

            #region Constructors

            public UiModeAndTarget(GameObject target, UiInputMode mode)
            {
                Target = target;
                Mode = mode;
            }

            #endregion
        }

        /// <summary>
        /// Explicit implementations make these members reachable only through IJoystickHandler.
        /// </summary>
        private class JoystickHandler : IJoystickHandler
        {
            #region Methods Public

            void IJoystickHandler.HandleJumpPressed()
            {
                DispatchWantJump();
            }

            void IJoystickHandler.SetAngleSpeedRaw(float value)
            {
                _angleSpeedRaw = value;
            }

            void IJoystickHandler.SetMovingForwardFactor(float value)
            {
                SetMovingForwardFactor(value);
            }

            void IJoystickHandler.SetMovingRightFactor(float value)
            {
                SetMovingRightFactor(value);
            }

            void IJoystickHandler.SetSpeedBoost(bool value)
            {
                SetSpeedBoost(value);
            }

            #endregion
        }

        /// <summary>
        /// Times are in seconds, measured against Time.time by the smoothers; the factors scale raw
        /// turn, drag and restore values, and GamerModeSmoothFactor scales smoothing time in gamer
        /// mode.
        /// </summary>
        public class PlatformSpecificValues
        {
            #region Properties

            public float AccelerationTime { get; set; } = 0.5f;

            public float BrakingTime { get; set; } = 0.2f;

            public float DraggingFactor { get; set; } = 1f;

            public float GamerModeSmoothFactor { get; set; } = 0.5f;

            public float RestoreSpinFactor { get; set; } = 1f;

            public float RotateFactor { get; set; } = 1f;

            #endregion
        }

        private interface IPlatformInput
        {
            #region Methods Public

            void PlatformSpecificUpdate();

            #endregion
        }

        private class DesktopPlatformInput : IPlatformInput
        {
            #region Constants

            /// <summary>
            /// Degrees per second for keyboard turning outside gamer mode.
            /// </summary>
            private const float MoveAngleSpeedY = 90f;
            private const float MouseZoomFactor = 8f;
            /// <summary>
            /// Mouse sensitivity range, mapped by SqrRotateSensitivity.
            /// </summary>
            private const float MouseSensitivityMin = 10f;
            private const float MouseSensitivityMax = 150f;

            private const KeyCode UserAction = KeyCode.E;
            private const KeyCode JumpKey = KeyCode.Space;
            private const KeyCode ForwardKey = KeyCode.W;
            private const KeyCode ForwardAltKey = KeyCode.UpArrow;
            private const KeyCode BackKey = KeyCode.S;
            private const KeyCode BackAltKey = KeyCode.DownArrow;
            private const KeyCode RightKey = KeyCode.D;
            private const KeyCode RightAltKey = KeyCode.RightArrow;
            private const KeyCode LeftKey = KeyCode.A;
            private const KeyCode LeftAltKey = KeyCode.LeftArrow;
            private const KeyCode SpeedBoostKey = KeyCode.RightShift;
            private const KeyCode SpeedBoostAltKey = KeyCode.LeftShift;

            private const string AxisMouseX = "Mouse X";
            private const string AxisMouseY = "Mouse Y";

            #endregion

            #region Properties

            private static bool IsBackKey =>
                Input.GetKey(BackKey) || Input.GetKey(BackAltKey);

            private static bool IsForwardKey =>
                Input.GetKey(ForwardKey) || Input.GetKey(ForwardAltKey);

            private static bool IsJumpKeyDown => Input.GetKeyDown(JumpKey);

            private static bool IsLeftKey =>
                Input.GetKey(LeftKey) || Input.GetKey(LeftAltKey);

            private static bool IsMouseButton => Input.GetMouseButton(0) || Input.GetMouseButton(1);

            private static bool IsMouseButtonDown => Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);

            private static bool IsMouseButtonUp => Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1);

            private static bool IsRightKey =>
                Input.GetKey(RightKey) || Input.GetKey(RightAltKey);

            private static bool IsSpeedBoostKey => Input.GetKey(SpeedBoostKey) || Input.GetKey(SpeedBoostAltKey);

            private static bool IsUserActionDown => Input.GetKeyDown(UserAction);

            /// <summary>
            /// Recomputed each frame in ProcessMouse; it gates clicks, spin and zoom.
            /// </summary>
            private static bool IsPointerOutGameObject { get; set; }

            /// <summary>
            /// Set only when a press starts outside the UI, so only such presses can end in a
            /// click.
            /// </summary>
            private static bool WasTouchBegin { get; set; }

            private static float TouchBeginTime { get; set; }

            /// <summary>
            /// Last time mouse spin was applied; restoring starts DelayBeforeRestoreSpin seconds
            /// after it.
            /// </summary>
            private static float LastTouchTime { get; set; }

            #endregion

            #region Methods Public

            /// <summary>
            /// The keyboard step must come first, because UpdateSpin reads the _angleSpeedRaw value
            /// it sets.
            /// </summary>
            void IPlatformInput.PlatformSpecificUpdate()
            {
                ProcessKeyboard();
                ProcessMouse();
                UpdateSpin();
                UpdateDeltaZoom();
            }

            #endregion

            #region Methods Private

            private static void ProcessKeyboard()
            {
                SetSpeedBoost(IsSpeedBoostKey);
                // Forward wins when forward and back are both held.
                SetMovingForwardFactor(IsForwardKey ? 1f : IsBackKey ? -1f : 0f);
                // Strafing happens only in gamer mode; otherwise the left and right keys turn the
                // character instead.
                SetMovingRightFactor(IsGamerMode ? IsRightKey ? 1f : IsLeftKey ? -1f : 0f : 0f);

                if (IsJumpKeyDown)
                {
                    DispatchWantJump();
                }

                if (CanUserAction && IsUserActionDown)
                {
                    UpdateUserActionByKeyFrame();
                }

                // Reset each frame so turning stops when the keys are released; if both keys are
                // held, the left assignment runs last and gives -90.
                _angleSpeedRaw = 0f;
                if (!IsGamerMode)
                {
                    if (IsRightKey && IsHudOrMiddleUiMode)
                    {
                        _angleSpeedRaw = MoveAngleSpeedY;
                    }

                    if (IsLeftKey && IsHudOrMiddleUiMode)
                    {
                        _angleSpeedRaw = -MoveAngleSpeedY;
                    }
                }
            }

            private static void ProcessMouse()
            {
                var pointerOutGameObject = !InputUtil.IsPointerOverGameObject;

                IsPointerOutGameObject = pointerOutGameObject;
                CanGaze = pointerOutGameObject;
                LastPointerPosition = Input.mousePosition;

                if (IsMouseButtonDown && IsPointerOutGameObject)
                {
                    WasTouchBegin = true;
                    TouchBeginTime = Time.time;
                }

                // A click needs both the press and the release outside the UI, within
                // MaxClickDuration; for example, down at 3.00 s and up at 3.15 s counts, but up at
                // 3.25 s does not.
                if (IsMouseButtonUp && WasTouchBegin)
                {
                    WasTouchBegin = false;
                    if (CanUserAction && IsPointerOutGameObject && Time.time - TouchBeginTime <= MaxClickDuration)
                    {
                        UpdateUserActionByTapFrame();
                    }
                }
            }

            private static void UpdateSpin()
            {
                // In gamer mode the mouse spins the view without any button held.
                if ((IsMouseButton || IsGamerMode) && IsPointerOutGameObject)
                {
                    var sensitivity = Mathf.Lerp(MouseSensitivityMin, MouseSensitivityMax, SqrRotateSensitivity);
                    var axisMouseX = Input.GetAxis(AxisMouseX);
                    var axisMouseY = Input.GetAxis(AxisMouseY);

                    SetDeltaSpinRaw(sensitivity, axisMouseX, axisMouseY);
                    LastTouchTime = Time.time;
                }
                else
                {
                    ResetDeltaSpinRaw();
                }

                // Restoring starts only after DelayBeforeRestoreSpin with no mouse spin, no
                // keyboard turn and no drag; the tiny thresholds treat near-zero squared values as
                // still.
                ToRestoreSpin = Time.time > LastTouchTime + DelayBeforeRestoreSpin &&
                                _angleSpeedRaw * _angleSpeedRaw < 1e-15f && _deltaSpinRaw.sqrMagnitude <
                                1e-15f;
            }

            private static void UpdateDeltaZoom()
            {
                // Scroll is scaled by frame time and ignored while the pointer is over the UI.
                DeltaZoom = IsPointerOutGameObject ? Input.mouseScrollDelta.y * Time.deltaTime * MouseZoomFactor : 0f;
            }

            #endregion
        }

        private class MobilePlatformInput : IPlatformInput
        {
            #region Nested

            /// <summary>
            /// Gesture state: no tracked finger, a drag finger, or a pinch pair.
            /// </summary>
            private enum Fingers
            {
                #region Constants

                None,
                OneFinger,
                TwoFingers
                
                #endregion
            }

            #endregion

            #region Constants

            /// <summary>
            /// After a tap, gazing is allowed for this many seconds.
            /// </summary>
            private const float DelayCanGazeAfterTap = 2f;
            private const float TouchesZoomFactor = 5f;
            /// <summary>
            /// Touch drag sensitivity range; touch deltas are in pixels.
            /// </summary>
            private const float TouchesSensitivityMin = 0.15f;
            private const float TouchesSensitivityMax = 2.15f;

            #endregion

            #region Properties

            private static Fingers CurrentFingers { get; set; } = Fingers.None;

            private static float TimeAfterFingersChanged => Time.time - LastFingersChangedTime;

            private static int FirstFingerId { get; set; }

            private static int SecondFingerId { get; set; }

            private static float LastFingersChangedTime { get; set; }

            private static float LastTwoTouchesDistance { get; set; }

            /// <summary>
            /// Time until which gazing is allowed; it is 0 until the first tap, so CanGaze stays
            /// false before then.
            /// </summary>
            private static float TimeYetCanGaze { get; set; }

            #endregion

            #region Methods Public

            void IPlatformInput.PlatformSpecificUpdate()
            {
                UpdateTouches();
            }

            #endregion

            #region Methods Private

            /// <summary>
            /// Starting is checked before processing, so a finger that begins this frame is tracked
            /// at once with a zero first delta.
            /// </summary>
            private static void UpdateTouches()
            {
                StartFingersIfNeed();
                ProcessOneFingerIfNeed();
                ProcessTwoFingersIfNeed();

                // Restoring starts after MaxClickDuration with no finger down.
                ToRestoreSpin = CurrentFingers == Fingers.None && TimeAfterFingersChanged > MaxClickDuration;
                // Gazing needs a recent tap, plus either no finger or a single finger down for at
                // most MaxClickDuration, so a longer drag ends gazing.
                CanGaze = Time.time <= TimeYetCanGaze &&
                          (CurrentFingers == Fingers.None || CurrentFingers == Fingers.OneFinger &&
                           TimeAfterFingersChanged <= MaxClickDuration);
            }

            private static void StartFingersIfNeed()
            {
                // A running pinch is not interrupted by new touches.
                if (CurrentFingers != Fingers.TwoFingers)
                {
                    GetTouchesOutGameObjects(TouchesBuffer);

                    // Two or more touches outside the UI, with one just begun, start a pinch using
                    // the first two in the buffer; switching from a drag skips StopOneFinger, so
                    // it never counts as a tap.
                    if (TouchesBuffer.Count >= 2 && (TouchesBuffer[0].phase == TouchPhase.Began ||
                                                     TouchesBuffer[1].phase == TouchPhase.Began))
                    {
                        StartTwoFingers(TouchesBuffer[0], TouchesBuffer[1]);
                    }
                    else if (TouchesBuffer.Count == 1 && TouchesBuffer[0].phase == TouchPhase.Began)
                    {
                        StartOneFinger(TouchesBuffer[0]);
                    }
                }
            }

            private static void StartTwoFingers(Touch firstTouch, Touch secondTouch)
            {
                FirstFingerId = firstTouch.fingerId;
                SecondFingerId = secondTouch.fingerId;
                LastTwoTouchesDistance = GetDistance(firstTouch, secondTouch);
                ResetDeltaSpinRaw();
                ChangeFingers(Fingers.TwoFingers);
            }

            private static void StartOneFinger(Touch touch)
            {
                FirstFingerId = touch.fingerId;
                // Seeds the position so the first drag delta is zero.
                LastPointerPosition = touch.position;
                ChangeFingers(Fingers.OneFinger);
            }

            private static void ProcessOneFingerIfNeed()
            {
                if (CurrentFingers == Fingers.OneFinger)
                {
                    // Once the finger is no longer reported, the drag ends.
                    if (TryGetTouch(FirstFingerId, out Touch touch))
                    {
                        ProcessOneFinger(touch);
                    }
                    else
                    {
                        StopOneFinger();
                    }
                }
            }

            private static void ProcessOneFinger(Touch touch)
            {
                var position = touch.position;
                var delta = position - LastPointerPosition;

                SetDeltaSpinRaw(Mathf.Lerp(TouchesSensitivityMin, TouchesSensitivityMax, SqrRotateSensitivity), delta.x,
                    delta.y);
                LastPointerPosition = position;
            }

            private static void StopOneFinger()
            {
                // A short press counts as a tap: a finger lifted 0.15 s after it started is a tap,
                // while 0.3 s is a drag.
                if (TimeAfterFingersChanged <= MaxClickDuration)
                {
                    if (CanUserAction)
                    {
                        UpdateUserActionByTapFrame();
                    }

                    TimeYetCanGaze = Time.time + DelayCanGazeAfterTap;
                }

                ResetDeltaSpinRaw();
                ChangeFingers(Fingers.None);
            }

            private static void ProcessTwoFingersIfNeed()
            {
                if (CurrentFingers == Fingers.TwoFingers)
                {
                    // If either finger lifts, the pinch ends; the remaining finger does not start
                    // a drag, because its touch is no longer in the Began phase.
                    if (TryGetTouch(FirstFingerId, out Touch firstTouch) &&
                        TryGetTouch(SecondFingerId, out Touch secondTouch))
                    {
                        ProcessTwoFingers(firstTouch, secondTouch);
                    }
                    else
                    {
                        StopTwoFingers();
                    }
                }
            }

            private static void ProcessTwoFingers(Touch firstTouch, Touch secondTouch)
            {
                var touchesDistance = GetDistance(firstTouch, secondTouch);
                var deltaDistance = touchesDistance - LastTwoTouchesDistance;
                var minScreenSize = Mathf.Min(Screen.width, Screen.height);

                // Normalised by the shorter screen side; for example, a 1080 px short side and
                // fingers spreading 108 px in a frame give 0.5, and pinching in gives a negative
                // value.
                DeltaZoom = TouchesZoomFactor * deltaDistance / minScreenSize;
                LastTwoTouchesDistance = touchesDistance;
            }

            private static void StopTwoFingers()
            {
                DeltaZoom = 0f;

                ChangeFingers(Fingers.None);
            }

            /// <summary>
            /// Clears and refills the list with touches that the current EventSystem reports as not
            /// over a UI object.
            /// </summary>
            private static void GetTouchesOutGameObjects(ICollection<Touch> touches)
            {
                touches.Clear();

                for (var i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.GetTouch(i);

                    if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        touches.Add(touch);
                    }
                }
            }

            private static float GetDistance(Touch firstTouch, Touch secondTouch)
            {
                return (firstTouch.position - secondTouch.position).magnitude;
            }

            /// <summary>
            /// Looks up touches by fingerId, which stays the same for a finger across frames while
            /// its index may not.
            /// </summary>
            private static bool TryGetTouch(int fingerId, out Touch touch)
            {
                for (var i = 0; i < Input.touchCount; i++)
                {
                    touch = Input.GetTouch(i);
                    if (touch.fingerId == fingerId)
                    {
                        return true;
                    }
                }

                touch = default;
                return false;
            }

            /// <summary>
            /// Every state change restarts the timer behind TimeAfterFingersChanged.
            /// </summary>
            private static void ChangeFingers(Fingers fingers)
            {
                CurrentFingers = fingers;
                LastFingersChangedTime = Time.time;
            }

            #endregion

            /// <summary>
            /// Shared buffer, cleared before each refill.
            /// </summary>
            private static readonly List<Touch> TouchesBuffer = new List<Touch>();
        }

        /// <summary>
        /// Eases a float toward a target with SmoothStep, restarting from the current value
        /// whenever the target changes.
        /// </summary>
        private class Smoother
        {
            #region Properties

            public float Value { get; private set; }

            #endregion

            #region Methods Public

            public void Reset()
            {
                Value = 0f;
                _lastFrom = 0f;
                _lastTo = 0f;
            }

            public void SmoothTo(float to)
            {
                // Only a changed target restarts the curve, so calling this every frame with the
                // same target continues it.
                if (Mathf.Abs(_lastTo - to) > 0f)
                {
                    _lastFrom = Value;
                    _lastStartTime = Time.time;
                    _lastTo = to;
                }

                // Acceleration time applies when heading to a non-zero target from zero or the
                // same sign; braking time applies when stopping or reversing. With the defaults, 0
                // to 3 takes 0.5 s, while 3 to 0 or 3 to -3 takes 0.2 s.
                var smoothTime = Math.Abs(_lastTo) > 0f && _lastFrom / _lastTo >= 0f ? PlatformValues.AccelerationTime : PlatformValues.BrakingTime;
                smoothTime *= IsGamerMode ? PlatformValues.GamerModeSmoothFactor : 1f;
                // SmoothStep clamps t, so Value settles at the target; for example, going from 0
                // to 3, after 0.25 s of 0.5 s it gives 1.5.
                Value = Mathf.SmoothStep(_lastFrom, _lastTo, (Time.time - _lastStartTime) / smoothTime);
            }

            #endregion

            #region Fields

            private float _lastFrom;
            private float _lastStartTime;
            private float _lastTo;

            #endregion
        }

        /// <summary>
        /// Ramps a per-frame delta linearly from zero to full strength over AccelerationTime of
        /// continuous non-zero input; any zero frame restarts the ramp.
        /// </summary>
        private class DeltaSmoother
        {
            #region Properties

            public Vector2 Value { get; private set; }

            #endregion

            #region Methods Public

            public void SmoothTo(Vector2 delta)
            {
                // For example, with AccelerationTime 0.5, 0.25 s of steady drag passes half of the
                // delta.
                _lastZeroTime = delta.sqrMagnitude > 0f ? _lastZeroTime : Time.time;
                Value = delta * Mathf.Clamp01((Time.time - _lastZeroTime) / PlatformValues.AccelerationTime);
            }

            #endregion

            #region Fields

            private float _lastZeroTime;

            #endregion
        }

        #endregion
    }
}
