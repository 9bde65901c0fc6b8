/*
 * Keyboard bindings, grouped by the screen on which each one applies; a few actions hold an array
 * of keys rather than a single key.
 */
using UnityEngine;

namespace SelviVio.Core.Constants
{
    public static class KeyCodes
    {
        #region On any screen

        public const KeyCode Avatar = KeyCode.B;
        public const KeyCode Chat = KeyCode.C;
        public const KeyCode Reactions = KeyCode.R;
        public const KeyCode Photo = KeyCode.P;
        public const KeyCode Question = KeyCode.Q;
        public const KeyCode Microphone = KeyCode.M;
        public const KeyCode GameSettings = KeyCode.G;

        public const KeyCode VolumeUpPlus = KeyCode.Plus;
        public const KeyCode VolumeUp = KeyCode.Equals;
        public const KeyCode VolumeDown = KeyCode.Minus;

        /// <summary>
        /// Eleven keys in order: index 0 is Alpha1 through index 8 Alpha9, index 9 is Alpha0 and
        /// index 10 is H, so the digit row left to right gives positions 0 to 9.
        /// </summary>
        public static readonly KeyCode[] ReactionsKeys =
        {
            KeyCode.Alpha1,
            KeyCode.Alpha2,
            KeyCode.Alpha3,
            KeyCode.Alpha4,
            KeyCode.Alpha5,
            KeyCode.Alpha6,
            KeyCode.Alpha7,
            KeyCode.Alpha8,
            KeyCode.Alpha9,
            KeyCode.Alpha0,
            KeyCode.H,
        };

        #endregion


        #region In editor only

        public const KeyCode SwitchDroneMode = KeyCode.Tab;

        #endregion


        #region On Main View UI

        public const KeyCode Location = KeyCode.L;
        public const KeyCode Tutorial = KeyCode.T;
        public const KeyCode AlternativeStreamMode = KeyCode.O;
        public const KeyCode RefreshStream = KeyCode.V;

        #endregion


        #region On Full Screen mode

        public static readonly KeyCode[] SwitchFullScreenKeys = { KeyCode.RightAlt, KeyCode.Return };

        #endregion


        #region On Video Mode screen

        public const KeyCode Yes = KeyCode.Y;
        public const KeyCode No = KeyCode.N;

        #endregion


        #region On Chat Mode screen

        public const KeyCode RefreshVoice = KeyCode.U;
        /// <summary>
        /// O is also AlternativeStreamMode and DeviceOrientationMode, and V, C and Return each
        /// appear in two regions as well. A new or changed key must be checked against every screen
        /// where both bindings can be active.
        /// </summary>
        public const KeyCode AdminSubview = KeyCode.O;

        #endregion


        #region On Photo / Camera Capture screen

        public const KeyCode VideoMode = KeyCode.V;
        public const KeyCode CameraOrientationMode = KeyCode.C;
        public const KeyCode DeviceOrientationMode = KeyCode.O;

        #endregion


        #region On Video Record screen

        public const KeyCode Record = KeyCode.Return;
        public const KeyCode Exit = KeyCode.Escape;

        #endregion
    }
}
