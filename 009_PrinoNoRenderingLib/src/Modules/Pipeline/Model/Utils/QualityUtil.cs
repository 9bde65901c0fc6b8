/*
 * Derives a shader quality tier from the active quality level and the platform, then applies it
 * globally. Antialiasing and the MSAA sample count follow whether the tier is Ultra, and the
 * medium and ultra shader keywords are switched to match.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using PrinoNo.CoreLib.Enumerations;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.RenderingLib.Model.Utils;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Enumerations;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Model.Utils {
    [PublicAPI]
    public static class QualityUtil {
        private const int AntiAliasing = 4;

        public static ShadersQualityKind SetupQuality() {
            var quality = GetShadersQuality();
            var ultra = quality == ShadersQualityKind.Ultra;
            var medium = quality == ShadersQualityKind.Medium;
            var currentRenderingPipeline = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;

            QualitySettings.antiAliasing = ultra.GetInt() * AntiAliasing;
            currentRenderingPipeline.msaaSampleCount = ultra.GetInt(AntiAliasing, 1);
            ShaderKeywordsUtil.ChangeKeywordState("_PRINONO_SHADERS_MEDIUM", medium);
            ShaderKeywordsUtil.ChangeKeywordState("_PRINONO_SHADERS_ULTRA", ultra);

            return quality;
        }

        private static ShadersQualityKind GetShadersQuality() {
            var qualityLevel = QualitySettings.GetQualityLevel();
            // Ultra needs the highest quality level, a non-Android build target and play mode.
            // Otherwise, levels up to the integer value of the mobile flag are Low and the rest
            // are Medium. For example, with six levels, level 5 in play mode on desktop gives
            // Ultra, while the same level outside play mode falls to Medium or Low by that
            // comparison.
            var maxQualityLevel = QualitySettings.names.Length - 1;
            var isNotAndroid = !ApplicationUtil.IsAndroidCompilationPlatform;
            var maxLowQualityLevel = ApplicationUtil.IsMobileCompilationPlatform.GetInt();

            return (qualityLevel == maxQualityLevel & isNotAndroid & Application.isPlaying)
                ? ShadersQualityKind.Ultra
                : qualityLevel <= maxLowQualityLevel
                    ? ShadersQualityKind.Low
                    : ShadersQualityKind.Medium;
        }
    }
}
