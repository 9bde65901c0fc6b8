namespace PrinoNo.CoreLib.Utils.UnityBased
{
    /// <summary>
    /// The platform the build was compiled for, read from Unity's build-target symbols, so a check
    /// costs nothing at run time and a desktop build never takes a mobile branch.
    /// </summary>
    public static class ApplicationUtil
    {
        public static bool IsAndroidCompilationPlatform =>
#if UNITY_ANDROID
            true;
#else
            false;
#endif

        public static bool IsIosCompilationPlatform =>
#if UNITY_IOS
            true;
#else
            false;
#endif

        public static bool IsOsxCompilationPlatform =>
#if UNITY_STANDALONE_OSX
            true;
#else
            false;
#endif

        public static bool IsWinCompilationPlatform =>
#if UNITY_STANDALONE_WIN
            true;
#else
            false;
#endif

        public static bool IsMobileCompilationPlatform => IsAndroidCompilationPlatform || IsIosCompilationPlatform;

        public static bool IsDesktopCompilationPlatform => !IsMobileCompilationPlatform;
    }
}
