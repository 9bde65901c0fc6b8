/*
 * Render pass that, inside its own profiling scope, asks the context to draw the camera's
 * post-image-effects gizmos at the event given to the constructor.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Components.Passes {
    public class DrawGizmosPass : ScriptableRenderPass {
        private readonly ProfilingSampler _profilingSampler;

        public DrawGizmosPass(RenderPassEvent evt): base() {
            renderPassEvent = evt;
            profilingSampler = new ProfilingSampler(nameof(DrawGizmosPass));
            // A second sampler, with a trailing colon, names the inner profiling scope so it shows
            // apart from the pass's own sampler.
            _profilingSampler = new ProfilingSampler($"{profilingSampler.name}:");
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData) {
            var cmd = CommandBufferPool.Get();

            using (new ProfilingScope(cmd, _profilingSampler)) {
                context.DrawGizmos(renderingData.cameraData.camera, GizmoSubset.PostImageEffects);
            }
            
            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
        }
    }
}
