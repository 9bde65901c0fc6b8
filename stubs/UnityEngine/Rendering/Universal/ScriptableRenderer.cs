// Stand-in for URP's ScriptableRenderer, ScriptableRendererData and ScriptableRenderPass: the
// bases that a custom renderer derives from. A renderer's Setup enqueues passes; Execute runs
// them in the order of their events (stable for equal events), calls their cleanup and the
// renderer's FinishRendering, then empties the queue for the next camera. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.Universal
{
    public abstract class ScriptableRenderer : IDisposable
    {
        private readonly List<ScriptableRenderPass> _activePasses = new List<ScriptableRenderPass>();
        private RenderTargetIdentifier _cameraColorTarget = BuiltinRenderTextureType.CameraTarget;
        private RenderTargetIdentifier _cameraDepthTarget = BuiltinRenderTextureType.CameraTarget;

        /// <summary>
        /// Ignores data, while URP's constructor collects the renderer features listed in it.
        /// </summary>
        protected ScriptableRenderer(ScriptableRendererData data)
        {
        }

        public class RenderingFeatures
        {
        }

        public RenderingFeatures supportedRenderingFeatures { get; protected set; } = new RenderingFeatures();

        /// <summary>The host's part: the passes enqueued since the last Execute, in the order they were enqueued.</summary>
        public IReadOnlyList<ScriptableRenderPass> ActivePasses => _activePasses;

        public abstract void Setup(ScriptableRenderContext context, ref RenderingData renderingData);

        public virtual void SetupLights(ScriptableRenderContext context, ref RenderingData renderingData)
        {
        }

        public virtual void SetupCullingParameters(ref ScriptableCullingParameters cullingParameters, ref CameraData cameraData)
        {
        }

        public virtual void FinishRendering(CommandBuffer cmd)
        {
        }

        public void EnqueuePass(ScriptableRenderPass pass) => _activePasses.Add(pass);

        public void ConfigureCameraTarget(RenderTargetIdentifier colorTarget, RenderTargetIdentifier depthTarget)
        {
            _cameraColorTarget = colorTarget;
            _cameraDepthTarget = depthTarget;
        }

        /// <summary>Renders one camera with the passes that Setup enqueued.</summary>
        public void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            var cmd = CommandBufferPool.Get();
            SetupLights(context, ref renderingData);
            var passes = _activePasses.OrderBy(p => p.renderPassEvent).ToList();
            foreach (var pass in passes)
            {
                // No render target is bound between passes here, while URP sets each pass's
                // ConfigureTarget attachments and ConfigureClear clear on the command buffer
                // before the pass executes.
                pass.OnCameraSetup(cmd, ref renderingData);
                pass.Configure(cmd, renderingData.cameraData.cameraTargetDescriptor);
                context.ExecuteCommandBuffer(cmd);
                cmd.Clear();
                pass.Execute(context, ref renderingData);
            }

            foreach (var pass in passes)
                pass.OnCameraCleanup(cmd);
            FinishRendering(cmd);
            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
            _activePasses.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class ScriptableRendererData : ScriptableObject
    {
        protected abstract ScriptableRenderer Create();

        internal ScriptableRenderer InternalCreateRenderer() => Create();
    }

    public abstract class ScriptableRenderPass
    {
        private RenderTargetIdentifier _colorAttachment = BuiltinRenderTextureType.CameraTarget;
        private RenderTargetIdentifier _depthAttachment = BuiltinRenderTextureType.CameraTarget;

        protected ScriptableRenderPass()
        {
            renderPassEvent = RenderPassEvent.AfterRenderingOpaques;
            profilingSampler = new ProfilingSampler(GetType().Name);
        }

        public RenderPassEvent renderPassEvent { get; set; }

        public ProfilingSampler profilingSampler { get; protected set; }

        public void ConfigureTarget(RenderTargetIdentifier colorAttachment) =>
            ConfigureTarget(colorAttachment, BuiltinRenderTextureType.CameraTarget);

        public void ConfigureTarget(RenderTargetIdentifier colorAttachment, RenderTargetIdentifier depthAttachment)
        {
            _colorAttachment = colorAttachment;
            _depthAttachment = depthAttachment;
        }

        /// <summary>
        /// Ignores both arguments, while URP stores the flag and colour and clears the pass's
        /// target before it executes.
        /// </summary>
        public void ConfigureClear(ClearFlag clearFlag, Color clearColor)
        {
        }

        public virtual void OnCameraSetup(CommandBuffer cmd, ref RenderingData renderingData)
        {
        }

        public virtual void Configure(CommandBuffer cmd, RenderTextureDescriptor cameraTextureDescriptor)
        {
        }

        public abstract void Execute(ScriptableRenderContext context, ref RenderingData renderingData);

        public virtual void OnCameraCleanup(CommandBuffer cmd)
        {
        }

        /// <summary>
        /// sortingCriteria is ignored and the settings carry only the pass name, while URP also
        /// fills in the sorting criteria, per-object data and batching flags from renderingData.
        /// </summary>
        public DrawingSettings CreateDrawingSettings(ShaderTagId shaderTagId, ref RenderingData renderingData, SortingCriteria sortingCriteria)
        {
            return new DrawingSettings(shaderTagId, new SortingSettings(renderingData.cameraData.camera));
        }

        public DrawingSettings CreateDrawingSettings(List<ShaderTagId> shaderTagIdList, ref RenderingData renderingData, SortingCriteria sortingCriteria)
        {
            if (shaderTagIdList == null || shaderTagIdList.Count == 0)
                return CreateDrawingSettings(ShaderTagId.none, ref renderingData, sortingCriteria);
            var settings = CreateDrawingSettings(shaderTagIdList[0], ref renderingData, sortingCriteria);
            for (var i = 1; i < shaderTagIdList.Count && i < DrawingSettings.maxShaderPasses; i++)
                settings.SetShaderPassName(i, shaderTagIdList[i]);
            return settings;
        }
    }
}
