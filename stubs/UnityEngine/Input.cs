// Stand-in for Unity's Input: the host presses and releases keys and buttons between frames
// (PressKey, ReleaseKey, ...), or holds a key or an axis value for a while (HoldKey, SetAxis with
// seconds), by unscaled time; GetKeyDown and GetKeyUp answer true for the one frame after the
// change, GetKey while a key is held. No device is read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined,
    }

    public static class Cursor
    {
        /// <summary>
        /// Only stored in this stub: setting it locks, confines or hides no pointer, as Unity does.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> PendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> PendingUp = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static readonly Dictionary<KeyCode, float> KeysUntil = new Dictionary<KeyCode, float>();
        private static readonly Dictionary<string, float> AxesUntil = new Dictionary<string, float>();
        private static readonly HashSet<string> PendingAxes = new HashSet<string>();
        private static readonly List<Touch> Touches = new List<Touch>();

        /// <summary>
        /// Set by the host in this stub, unlike Unity, where both are read-only and come from the
        /// mouse.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        /// <summary>
        /// Nothing adds to Touches, so this stays 0 and GetTouch throws for any index, where Unity
        /// reports the fingers on a touch screen.
        /// </summary>
        public static int touchCount => Touches.Count;

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>
        /// An axis the host never set gives 0 here, unlike Unity, which throws ArgumentException
        /// for an axis not set up in the Input Manager; keys never move an axis here, and no
        /// smoothing is applied.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var v) ? v : 0f;

        public static Touch GetTouch(int index) => Touches[index];

        /// <summary>The host's part: a key goes down before the next frame.</summary>
        public static void PressKey(KeyCode key) => PendingDown.Add(key);

        /// <summary>The host's part: a key comes up before the next frame.</summary>
        public static void ReleaseKey(KeyCode key) => PendingUp.Add(key);

        /// <summary>The host's part: a key goes down before the next frame and comes up once the seconds have passed (one frame at least).</summary>
        public static void HoldKey(KeyCode key, float seconds)
        {
            PendingDown.Add(key);
            KeysUntil[key] = Time.unscaledTime + seconds;
        }

        /// <summary>The host's part: the value of a virtual axis such as "Mouse X".</summary>
        public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

        /// <summary>The host's part: an axis keeps the value for the seconds (one frame at least), then goes back to 0.</summary>
        public static void SetAxis(string axisName, float value, float seconds)
        {
            Axes[axisName] = value;
            AxesUntil[axisName] = Time.unscaledTime + seconds;
            PendingAxes.Add(axisName);
        }

        internal static void BeginFrame()
        {
            foreach (var (key, until) in KeysUntil.ToList())
                if (until <= Time.unscaledTime && !PendingDown.Contains(key) && KeysUntil.Remove(key))
                    PendingUp.Add(key);
            foreach (var (axis, until) in AxesUntil.ToList())
                if (until <= Time.unscaledTime && !PendingAxes.Contains(axis) && AxesUntil.Remove(axis))
                    Axes[axis] = 0f;
            PendingAxes.Clear();
            Down.Clear();
            Up.Clear();
            foreach (var key in PendingDown)
                if (Held.Add(key)) Down.Add(key);
            foreach (var key in PendingUp)
                if (Held.Remove(key)) Up.Add(key);
            PendingDown.Clear();
            PendingUp.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        RightApple = 309,
        LeftCommand = 310,
        LeftApple = 310,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }
}
