/*
 * Locally stored game settings with a default for each value. Each property maps to a short
 * two-letter Firestore field name, AA through AM. Push-to-talk and noise reduction defaults depend
 * on the platform through Values. The localization list defaults to Values.DefaultLocalizations.
 */
#region

using Firebase.Firestore;
using SelviVio.Core.Constants;
using SelviVio.Libs.SerializationLib.Model.Data.Local;
using System;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

#endregion

namespace SelviVio.Core.Model.Local.Data
{
    [FirestoreData]
    public class GameSettingsData : LocalSerializedData
    {
        [FirestoreProperty("AA")] public int[] SpecialObjectLocalIds { get; set; } = Array.Empty<int>();
        [FirestoreProperty("AB")] public bool AreBadgesEnabled { get; set; } = true;
        [FirestoreProperty("AC")] public bool ShowChatNotifications { get; set; } = true;
        [FirestoreProperty("AD")] public bool ShowHotKeys { get; set; } = true;
        [FirestoreProperty("AE")] public string Localizations { get; set; } = Values.DefaultLocalizations;
        [FirestoreProperty("AF")] public int Localization { get; set; }
        [FirestoreProperty("AG")] public bool UsePushToTalk { get; set; } = Values.DefaultPushToTalk;
        [FirestoreProperty("AH")] public float NoiseReduction { get; set; } = Values.DefaultNoiseReduction;
        [FirestoreProperty("AI")] public float RotateSensitivity { get; set; } = 0.5f;
        [FirestoreProperty("AJ")] public bool UseThirdPersonCamera { get; set; } = true;
        [FirestoreProperty("AK")] public int LastResolutionX { get; set; }
        [FirestoreProperty("AL")] public int LastResolutionY { get; set; }
        [FirestoreProperty("AM")] public string LastMicName { get; set; } = string.Empty;

        /// <summary>
        /// Combines the two stored ints; both default to 0, so a resolution that was never set
        /// reads as (0, 0).
        /// </summary>
        public Vector2Int LastResolution => new Vector2Int(LastResolutionX, LastResolutionY);
    }
}
