/*
 * Serializable blur settings; RenderingPipelineModel packs these three pairs into two global
 * shader vectors.
 */
using System;
using UnityEngine;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Model.Data {
    [Serializable]
    public class BlurData {
        public Vector2 _blurStrength = Vector2.one;
        public Vector2 _blurWaveFrequency = Vector2.one;
        public Vector2 _blurWaveAmplitude = Vector2.one;
    }
}
