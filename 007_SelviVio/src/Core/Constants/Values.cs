/*
 * App-wide constants and per-build settings. Version strings and Firebase AppOptions are kept per
 * BuildKind, and AppVersion and AppOptions both read the Prod entry. Platform checks choose the
 * Firebase app id and key, iOS or otherwise Android. They also choose the push-to-talk and noise
 * reduction defaults that GameSettingsData starts from.
 */
#region

using System;
using System.Collections.Generic;
using Firebase;
using PrinoNo.CoreLib.Enumerations;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

#endregion

namespace SelviVio.Core.Constants
{
    public static class Values
    {
        public const int EventsGeneration = 1;
        private const int MinRandomUserId = 500_000_000;
        private const int MaxRandomUserId = 1_000_000_000;

        public const string SelviVio = "selviVio";
        public const string SelviVioPrefix = "selviVio/";
        /// <summary>
        /// Tab-separated list of localization names, used as the default for
        /// GameSettingsData.Localizations.
        /// </summary>
        public const string DefaultLocalizations = "English\tУкраїнська";
        public const string HttpPrefix = "http://";
        public const string HttpsPrefix = "https://";
        public const string StreamVideoExtension = ".m3u8";
        public const float ConnectingDuration = 12.0f;
        public static readonly DateTime BirthDay = new DateTime(2020, 3, 17);

        /// <summary>
        /// Unity's int Random.Range excludes the upper bound, so ids fall in 500,000,000 to
        /// 999,999,999: always nine digits and well within int range.
        /// </summary>
        public static int RandomUserId => UnityEngine.Random.Range(MinRandomUserId, MaxRandomUserId);

        /// <summary>
        /// Indexed by BuildKind; the indexer throws KeyNotFoundException for a kind not listed
        /// here.
        /// </summary>
        private static readonly Dictionary<BuildKind, string> VersionByBuildKind = new Dictionary<BuildKind, string>
        {
            { BuildKind.Dev, "dev3.49.1.1" },
            { BuildKind.PreProd, "pre3.49.0" },
            { BuildKind.Prod, "3.54.2" },
        };


        /// <summary>
        /// Built once on first use of Values, so each platform check below is evaluated at that
        /// point. Any platform that is not iOS gets the Android app id and key. DatabaseUrl is left
        /// at its default, null.
        /// </summary>
        private static readonly Dictionary<BuildKind, AppOptions> AppOptionsByBuildKind = new Dictionary<BuildKind, AppOptions>
        {
            {
                BuildKind.Dev, new AppOptions
                {
                    AppId = ApplicationUtil.IsIosCompilationPlatform
                        ? "YOUR_DEV_IOS_APP_ID"
                        : "YOUR_DEV_ANDROID_APP_ID",
                    ApiKey = ApplicationUtil.IsIosCompilationPlatform
                        ? "YOUR_DEV_IOS_API_KEY"
                        : "YOUR_DEV_ANDROID_API_KEY",
                    DatabaseUrl = default,
                    MessageSenderId = "YOUR_DEV_MESSAGE_SENDER_ID",
                    StorageBucket = "YOUR_DEV_STORAGE_BUCKET",
                    ProjectId = "YOUR_DEV_PROJECT_ID",
                }
            },
            {
                BuildKind.PreProd, new AppOptions
                {
                    AppId = ApplicationUtil.IsIosCompilationPlatform
                        ? "YOUR_PREPROD_IOS_APP_ID"
                        : "YOUR_PREPROD_ANDROID_APP_ID",
                    ApiKey = ApplicationUtil.IsIosCompilationPlatform
                        ? "YOUR_PREPROD_IOS_API_KEY"
                        : "YOUR_PREPROD_ANDROID_API_KEY",
                    DatabaseUrl = default,
                    MessageSenderId = "YOUR_PREPROD_MESSAGE_SENDER_ID",
                    StorageBucket = "YOUR_PREPROD_STORAGE_BUCKET",
                    ProjectId = "YOUR_PREPROD_PROJECT_ID",
                }
            },
            {
                BuildKind.Prod, new AppOptions
                {
                    AppId = ApplicationUtil.IsIosCompilationPlatform
                        ? "YOUR_PROD_IOS_APP_ID"
                        : "YOUR_PROD_ANDROID_APP_ID",
                    ApiKey = ApplicationUtil.IsIosCompilationPlatform
                        ? "YOUR_PROD_IOS_API_KEY"
                        : "YOUR_PROD_ANDROID_API_KEY",
                    DatabaseUrl = default,
                    MessageSenderId = "YOUR_PROD_MESSAGE_SENDER_ID",
                    StorageBucket = "YOUR_PROD_STORAGE_BUCKET",
                    ProjectId = "YOUR_PROD_PROJECT_ID",
                }
            },
        };

        public static string AppVersion => VersionByBuildKind[BuildKind.Prod];
        public static AppOptions AppOptions => AppOptionsByBuildKind[BuildKind.Prod];

        /// <summary>
        /// Push-to-talk defaults to on only on Android. Noise reduction defaults to 0.7 there and
        /// 0.3 on other platforms.
        /// </summary>
        public static bool DefaultPushToTalk => ApplicationUtil.IsAndroidCompilationPlatform;
        public static float DefaultNoiseReduction => ApplicationUtil.IsAndroidCompilationPlatform ? 0.7f : 0.3f;
    }
}
