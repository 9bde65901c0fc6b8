/*
 * Renderer data asset whose public fields carry the shaders, default blur, pre-render texture size
 * and gizmo flags, all read by the PrinoNoRenderer constructor; Create passes the asset itself to
 * that constructor.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Data;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Components.Renderers {
    /// <summary>
    /// Asset that builds a PrinoNoRenderer from these settings.
    /// </summary>
    [CreateAssetMenu(fileName = "PrinoNoRenderer.asset", menuName = "PrinoNo/RenderingLib/PrinoNoRenderer")]
    [PublicAPI]
    [System.Serializable]
    public class PrinoNoRendererData : ScriptableRendererData {
        public Shader _blitShader;
        public Shader _blurShader;
        public BlurData _defaultBlur = new BlurData();
        /// <summary>
        /// Width and height of the pre-render depth texture, fixed for the renderer's lifetime.
        /// </summary>
        public int _preRenderWidth = 128;
        public int _preRenderHeight = 128;
        public bool _drawGizmosWhenPlaying;
        public bool _drawOwnGizmos = true;
        protected override ScriptableRenderer Create() {
            return new PrinoNoRenderer(this);
        }
    }
}
