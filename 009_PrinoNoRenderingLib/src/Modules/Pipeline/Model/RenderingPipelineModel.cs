/*
 * Static registry of BlurData entries that pushes the selected entry to global shader vectors
 * after every change. Index 0 holds the default, which ChangeDefaultBlur replaces, while
 * RegisterBlur and UnregisterBlur add and remove other entries. ApplyBlur publishes the entry that
 * GetLast returns.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.RenderingLib.Constants;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Data;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Utils;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Model {
    [PublicAPI]
    public static class RenderingPipelineModel {
        private static readonly List<BlurData> Blurs = new List<BlurData> {new BlurData()};
        public static bool RequiredRender4K5K { get; } = true;

        public static void ChangeDefaultBlur(BlurData data) {
            Blurs[0] = data;
            ApplyBlur();
        }

        public static void RegisterBlur(BlurData data) {
            // Removing first means re-registering moves an entry to the end instead of adding it
            // twice. Matching is by reference, since BlurData does not override Equals.
            Blurs.Remove(data);
            Blurs.Add(data);
            ApplyBlur();
        }
        public static void UnregisterBlur(BlurData data) {
            Blurs.Remove(data);
            ApplyBlur();
        }

        private static void ApplyBlur() {
            var data = Blurs.GetLast();
            var waveFrequency = data._blurWaveFrequency;
            var waveAmplitude = data._blurWaveAmplitude;
            // Example: strength (2, 3) gives (2, 3, 1, 1); frequency (2, 3) with amplitude (0.5,
            // 0.25) gives (2, 3, 0.5, 0.25).
            var blurStrength = new Vector4(data._blurStrength.x, data._blurStrength.y, 1f, 1f);
            var blurWaveFactors = new Vector4(waveFrequency.x, waveFrequency.y, waveAmplitude.x, waveAmplitude.y);
            Shader.SetGlobalVector(ShadersProperties.IdPrinoNoBlurStrength, blurStrength);
            Shader.SetGlobalVector(ShadersProperties.IdPrinoNoBlurWaveFactors, blurWaveFactors);
        }
    }
}
