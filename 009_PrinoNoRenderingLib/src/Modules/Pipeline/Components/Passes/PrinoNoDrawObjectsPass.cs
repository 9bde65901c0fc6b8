using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using PrinoNo.RenderingLib.Constants;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Components.Passes {
    /// <summary>
    /// Draws one render queue range, only for renderers whose rendering layer mask shares a bit
    /// with the pass's layers. Opaque ranges sort with the camera's opaque flags, transparent ones
    /// back to front.
    /// </summary>
    public class PrinoNoDrawObjectsPass : ScriptableRenderPass {
        private static readonly List<ShaderTagId> ShaderTagIds = new List<ShaderTagId> {
            new ShaderTagId(ShadersTags.LightModeSrpDefaultUnlit),
            new ShaderTagId(ShadersTags.LightModeUniversalForward),
            new ShaderTagId(ShadersTags.LightModeUniversalForwardOnly)
        };

        private readonly ProfilingSampler _profilingSampler;
        private readonly bool _isTransparent;
        private FilteringSettings _filteringSettings;
        private RenderStateBlock _renderStateBlock;

        public PrinoNoDrawObjectsPass(RenderPassEvent evt, RenderQueueRange renderQueueRange, bool isTransparent, uint enableLayers): base() {
            renderPassEvent = evt;
            profilingSampler = new ProfilingSampler(nameof(PrinoNoDrawObjectsPass));
            _profilingSampler = new ProfilingSampler($"{profilingSampler.name}:{renderQueueRange}:{enableLayers}");
            _isTransparent = isTransparent;
            _filteringSettings = new FilteringSettings(renderQueueRange, renderingLayerMask: enableLayers);
            _renderStateBlock = new RenderStateBlock(RenderStateMask.Nothing);
        }

        /// <summary>
        /// Called before each enqueue; alpha-to-mask overrides the blend state of every draw in the
        /// pass until the next Setup.
        /// </summary>
        public void Setup(bool useAlphaToMask) {
            var blendState = _renderStateBlock.blendState;
            blendState.alphaToMask = useAlphaToMask;
            _renderStateBlock.blendState = blendState;
            _renderStateBlock.mask = useAlphaToMask ? RenderStateMask.Blend : RenderStateMask.Nothing;
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData) {
            var cmd = CommandBufferPool.Get();

            using (new ProfilingScope(cmd, _profilingSampler)) {
                context.ExecuteCommandBuffer(cmd);
                cmd.Clear();

                var sortingCriteria = _isTransparent
                    ? SortingCriteria.CommonTransparent
                    : renderingData.cameraData.defaultOpaqueSortFlags;
                var drawingSettings = CreateDrawingSettings(ShaderTagIds, ref renderingData, sortingCriteria);
                context.DrawRenderers(renderingData.cullResults, ref drawingSettings, ref _filteringSettings, ref _renderStateBlock);
            }

            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
        }
    }
}
