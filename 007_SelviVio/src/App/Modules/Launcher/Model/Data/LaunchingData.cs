using SelviVio.Core.Services.Voice;
using static SelviVio.Libs.InputLib.Modules.Input.InputModule;

namespace SelviVio.App.Modules.Launcher.Model.Data
{
    public class LaunchingData
    {
        /// <summary>
        /// These options are private and exposed only through DisableFb and UseSpecialLog.
        /// </summary>
        private class SpecialOptions
        {
            public bool DisableFb { get; set; }
            public bool UseSpecialLog { get; set; }
        }

        public bool DisableFb => Options.DisableFb;
        public bool UseSpecialLog => Options.UseSpecialLog;

        public string AppUrl { get; }
        public string[] AppVersions { get; }
        public string Localizations { get; }

        public PlatformSpecificValues InputPlatformValues { get; }
        public VoiceService.PlatformSpecificValues VoicePlatformValues { get; }

        private SpecialOptions Options { get; }
        
        public LaunchingData(string text)
        {
            // Defaults are assigned first, so text with fewer lines still leaves every property
            // set.
            AppUrl = string.Empty;
            AppVersions = System.Array.Empty<string>();
            Localizations = string.Empty;

            InputPlatformValues = new PlatformSpecificValues();
            VoicePlatformValues = new VoiceService.PlatformSpecificValues();
            Options = new SpecialOptions();
            
            // Split always returns at least one element, so an empty text still yields an empty
            // AppUrl. Each line is trimmed later, which removes a trailing carriage return.
            var values = text.Split('\n');
            AppUrl = values.Length > 0 ? values[0].Trim() : AppUrl;
            // Only the whole line is trimmed, so each version keeps any spaces next to its tabs,
            // and LauncherModule compares them exactly.
            AppVersions = values.Length > 1 ? Split(values[1]) : AppVersions;
            Localizations = values.Length > 2 ? values[2].Trim() : Localizations;
            Options = values.Length > 3 ? ParseSpecialOptions(values[3]) : Options;
            InputPlatformValues = values.Length > 4 ? ParseInputValues(values[4]) : InputPlatformValues;
            VoicePlatformValues = values.Length > 5 ? ParseVoiceValues(values[5]) : VoicePlatformValues;
        }

        private static string[] Split(string line)
        {
            return line.Trim().Split('\t');
        }

        private static SpecialOptions ParseSpecialOptions(string line)
        {
            var values = Split(line);
            return new SpecialOptions
            {
                DisableFb = values.Length > 0 && int.TryParse(values[0], out var disableFb) && disableFb > 0,
                UseSpecialLog = values.Length > 1 && int.TryParse(values[1], out var useSpecialLog) && useSpecialLog > 0,
            };
        }

        private static PlatformSpecificValues ParseInputValues(string line)
        {
            var values = Split(line);
            return new PlatformSpecificValues
            {
                AccelerationTime = values.Length > 0 && int.TryParse(values[0], out var accTime) ? accTime / 100f : 0.5f,
                BrakingTime = values.Length > 1 && int.TryParse(values[1], out var breakTime) ? breakTime / 100f : 0.2f,
                DraggingFactor = values.Length > 2 && int.TryParse(values[2], out var dragFactor) ? dragFactor / 100f : 1f,
                GamerModeSmoothFactor = values.Length > 3 && int.TryParse(values[3], out var smoothnessFactor) ? smoothnessFactor / 100f : 0.5f,
                RestoreSpinFactor = values.Length > 4 && int.TryParse(values[4], out var restoreFactor) ? restoreFactor / 100f : 1f,
                RotateFactor = values.Length > 5 && int.TryParse(values[5], out var rotateFactor) ? rotateFactor / 100f : 1f
            };
        }

        private static VoiceService.PlatformSpecificValues ParseVoiceValues(string line)
        {
            var values = Split(line);
            return new VoiceService.PlatformSpecificValues
            {
                UsePhotonMicAsDefault = values.Length > 0 && int.TryParse(values[0], out var usePmAsDefault) && usePmAsDefault > 0,
                UsePhotonMics = values.Length > 1 && int.TryParse(values[1], out var usePms) && usePms > 0,
                UseWebRtc = values.Length > 2 && int.TryParse(values[2], out var useWebRtc) && useWebRtc > 0,
                UseAec = values.Length > 3 && int.TryParse(values[3], out var useAec) && useAec > 0,
                UseAecMobile = values.Length > 4 && int.TryParse(values[4], out var useAecMobile) && useAecMobile > 0,
                UseAecMobileComfortNoise = values.Length > 5 && int.TryParse(values[5], out var useAecMobileComfortNoise) && useAecMobileComfortNoise > 0,
                UseHighPass = values.Length > 6 && int.TryParse(values[6], out var useHighPass) && useHighPass > 0,
                UseNoiseSuppression = values.Length > 7 && int.TryParse(values[7], out var useNoiseSuppression) && useNoiseSuppression > 0,
                UseAgc = values.Length > 8 && int.TryParse(values[8], out var useAgc) && useAgc > 0,
                UseVad = values.Length > 9 && int.TryParse(values[9], out var useVad) && useVad > 0
            };
        }
    }
}
