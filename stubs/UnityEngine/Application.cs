// Stand-in for Unity's Application, PlayerPrefs, Screen, SystemInfo and related player
// settings: the macOS desktop player that the game is built for; Quit and OpenURL are handed to the host (see Host); PlayerPrefs
// keep their values in the preferences file that the host names, written on Save and on quit, and read when named.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void LowMemoryCallback();

        public static event LogCallback logMessageReceived;
        public static event LowMemoryCallback lowMemory;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        /// <summary>
        /// Fixed values in this stub; Unity reports the real editor, focus and platform state.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.OSXPlayer;
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2021.3";
        public static string productName { get; set; } = "SelviVio";
        public static string companyName { get; set; } = "PrinoNo";
        public static string identifier { get; set; } = "com.prinono.selvivio";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;

        /// <summary>The folder under which the player keeps its data; the host may move it.</summary>
        public static string DataRoot { get; set; } = Path.Combine(Path.GetTempPath(), "selvivio-player");

        /// <summary>
        /// All four folders lie under DataRoot and are created on each read; in Unity they are
        /// fixed per-platform locations.
        /// </summary>
        public static string persistentDataPath => Folder("persistent");
        public static string temporaryCachePath => Folder("cache");
        public static string dataPath => Folder("data");
        public static string streamingAssetsPath => Folder("streaming");

        private static string Folder(string name)
        {
            var path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void OpenURL(string url) => Host.OpenUrl(url);

        public static void Quit() => Quit(0);

        /// <summary>
        /// exitCode is ignored here; Unity's player exits with it.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (Host.QuitRequested) return;
            Host.QuitRequested = true;
            Lifecycle.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void RaiseLowMemory() => lowMemory?.Invoke();

        internal static void RaiseFocus(bool focus) => focusChanged?.Invoke(focus);
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        private static string _dataFile;

        /// <summary>
        /// The host's part: the preferences file (JSON) where the values are kept between runs;
        /// naming it reads the values it holds, in place of those in memory. Null: memory only.
        /// </summary>
        public static string DataFile
        {
            get => _dataFile;
            set
            {
                _dataFile = value;
                Values.Clear();
                if (value != null && File.Exists(value))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(value)))
                        Values[pair.Key] = pair.Value;
            }
        }

        public static string GetString(string key) => GetString(key, string.Empty);

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;

        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void Save()
        {
            if (_dataFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_dataFile)));
            File.WriteAllText(_dataFile, JsonSerializer.Serialize(Values));
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// Fixed at 96 here; Unity reports the display's real DPI.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// In windowed mode Unity returns the desktop's resolution and its real refresh rate; this
        /// stub returns the window size and 60.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        /// <summary>
        /// Takes effect at once here; Unity applies a resolution change when the current frame
        /// ends, so Screen.width and height still read the old size until then.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
            fullScreen = mode != FullScreenMode.Windowed;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
