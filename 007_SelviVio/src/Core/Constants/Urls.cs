/*
 * Builds remote addresses from a common CDN base: a launch settings address that depends on build
 * kind and platform, and a root for downloadable content.
 */
#region

using PrinoNo.CoreLib.Constants;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

#endregion

namespace SelviVio.Core.Constants
{
    public static class Urls
    {
        public const string AddPhotoFromFbRoot = "https://photos.example/fbphoto.html";

        public static string LaunchingDataUrl => $"{CdnBase}/Settings/{CoreLibSettings.BuildKindText}{LaunchingSuffix}";

        public static string Dlc => $"{CdnBase}/Dlc";

        private static string CdnPrefix => "https://";

        /// <summary>
        /// Checks run macOS, Windows, iOS in that order, and any other platform falls through to
        /// Android. For a build kind text K on Windows, the settings path ends in /Settings/KWin.
        /// </summary>
        private static string LaunchingSuffix =>
            ApplicationUtil.IsOsxCompilationPlatform
                ? "OSX"
                : ApplicationUtil.IsWinCompilationPlatform
                    ? "Win"
                    : ApplicationUtil.IsIosCompilationPlatform
                        ? "IOS"
                        : "Android";

        private static string CdnBase => $"{CdnPrefix}cdn.example";
    }
}
