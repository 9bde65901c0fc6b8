/*
 * Render pass that runs every handler in RenderingModel.PreFinalHandlers against a temporary
 * depth-only texture before regular rendering. Configure allocates and binds that texture each
 * time the pass is set up. Execute applies the camera's view and projection matrices and hands the
 * one command buffer to each handler in turn. OnCameraCleanup returns the texture, so the next
 * Configure starts fresh.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using PrinoNo.RenderingLib.Model;
using PrinoNo.RenderingLib.Model.Interfaces;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Components.Passes {
    public class PreRenderPass : ScriptableRenderPass {
        private const int Depth = 32;

        private readonly ProfilingSampler _profilingSampler;
        private readonly int _width;
        private readonly int _height;
        private RenderTexture _renderTexture;

        public PreRenderPass(RenderPassEvent evt, int width, int height): base() {
            renderPassEvent = evt;
            profilingSampler = new ProfilingSampler(nameof(PreRenderPass));
            _profilingSampler = new ProfilingSampler($"{profilingSampler.name}:");
            _width = width;
            _height = height;
        }

        public override void Configure(CommandBuffer cmd, RenderTextureDescriptor cameraTextureDescriptor) {
            // The size comes from the constructor, not the camera descriptor, so it stays fixed
            // whatever the screen resolution (128×128 with the data asset's defaults).
            _renderTexture = RenderTexture.GetTemporary(_width, _height, Depth, RenderTextureFormat.Depth);
            ConfigureTarget(new RenderTargetIdentifier(_renderTexture));
            ConfigureClear(ClearFlag.Depth, Color.black);
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData) {
            var cameraData = renderingData.cameraData;
            var cmd = CommandBufferPool.Get();
            var handlers = RenderingModel.PreFinalHandlers;

            using (new ProfilingScope(cmd, _profilingSampler)) {
                RenderingUtils.SetViewAndProjectionMatrices(cmd, cameraData.GetViewMatrix(), cameraData.GetGPUProjectionMatrix(), false);
                // Flushing and clearing here puts the matrices into effect before any handler runs
                // and gives the handlers an empty buffer; whatever they record is sent by the
                // final ExecuteCommandBuffer.
                context.ExecuteCommandBuffer(cmd);
                cmd.Clear();
                
                foreach (var handler in handlers) {
                    handler.HandlePreRender(context, cmd, cameraData.camera);
                }
            }
            
            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
        }

        public override void OnCameraCleanup(CommandBuffer cmd) {
            if (_renderTexture) {
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = null;
            }
        }
    }
}
