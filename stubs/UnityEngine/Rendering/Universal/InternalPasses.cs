// Stand-in for URP's built-in passes (UnityEngine.Rendering.Universal.Internal) and ForwardLights:
// each takes the ctor and Setup that URP has; the copy and blit passes record their temporary
// texture and blit in the command buffer; a shadow pass's Setup says whether its shadows are on.
namespace UnityEngine.Rendering.Universal
{
    public class ForwardLights
    {
        public ForwardLights()
        {
        }

        /// <summary>
        /// Empty here, while URP's ForwardLights sets up the per-camera light constants that the
        /// shaders read.
        /// </summary>
        public void Setup(ScriptableRenderContext context, ref RenderingData renderingData)
        {
        }
    }
}

namespace UnityEngine.Rendering.Universal.Internal
{
    public class MainLightShadowCasterPass : ScriptableRenderPass
    {
        public MainLightShadowCasterPass(RenderPassEvent evt) => renderPassEvent = evt;

        /// <summary>True when main light shadows are on, there is a main light, and shadows reach past the camera.</summary>
        public bool Setup(ref RenderingData renderingData) =>
            renderingData.shadowData.supportsMainLightShadows && renderingData.lightData.mainLightIndex >= 0 &&
            renderingData.cameraData.maxShadowDistance > 0f;

        /// <summary>
        /// Renders no shadow map, unlike URP's pass, which draws the main light's shadow casters
        /// into one.
        /// </summary>
        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
        }
    }

    public class AdditionalLightsShadowCasterPass : ScriptableRenderPass
    {
        public AdditionalLightsShadowCasterPass(RenderPassEvent evt) => renderPassEvent = evt;

        /// <summary>True when additional light shadows are on, there are additional lights, and shadows reach past the camera.</summary>
        public bool Setup(ref RenderingData renderingData) =>
            renderingData.shadowData.supportsAdditionalLightShadows && renderingData.lightData.additionalLightsCount > 0 &&
            renderingData.cameraData.maxShadowDistance > 0f;

        /// <summary>
        /// Also empty, while URP draws the additional lights' shadow atlas here.
        /// </summary>
        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
        }
    }

    public class DrawSkyboxPass : ScriptableRenderPass
    {
        public DrawSkyboxPass(RenderPassEvent evt) => renderPassEvent = evt;

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData) =>
            context.DrawSkybox(renderingData.cameraData.camera);
    }

    public class CopyColorPass : ScriptableRenderPass
    {
        private readonly Material _samplingMaterial;
        private readonly Material _copyColorMaterial;
        private RenderTargetIdentifier _source;
        private RenderTargetHandle _destination;

        public CopyColorPass(RenderPassEvent evt, Material samplingMaterial, Material copyColorMaterial = null)
        {
            renderPassEvent = evt;
            _samplingMaterial = samplingMaterial;
            _copyColorMaterial = copyColorMaterial;
        }

        public Downsampling downsampling { get; private set; }

        public void Setup(RenderTargetIdentifier source, RenderTargetHandle destination, Downsampling downsampling)
        {
            _source = source;
            _destination = destination;
            this.downsampling = downsampling;
        }

        /// <summary>Takes the destination texture at the camera size divided by the downsampling.</summary>
        public override void Configure(CommandBuffer cmd, RenderTextureDescriptor cameraTextureDescriptor)
        {
            var descriptor = cameraTextureDescriptor;
            descriptor.msaaSamples = 1;
            descriptor.depthBufferBits = 0;
            var divisor = downsampling == Downsampling._2xBilinear ? 2 : downsampling == Downsampling.None ? 1 : 4;
            descriptor.width /= divisor;
            descriptor.height /= divisor;
            cmd.GetTemporaryRT(_destination.id, descriptor, downsampling == Downsampling.None ? FilterMode.Point : FilterMode.Bilinear);
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            var cmd = CommandBufferPool.Get("Copy Color");
            // Uses copyColorMaterial whenever one was given, for every downsampling mode. URP's
            // pass takes the sampling material with its sample offset for _4xBox, so that mode
            // blits differently here.
            cmd.Blit(_source, _destination.Identifier(), _copyColorMaterial ?? _samplingMaterial);
            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
        }

        public override void OnCameraCleanup(CommandBuffer cmd)
        {
            if (_destination != RenderTargetHandle.CameraTarget)
                cmd.ReleaseTemporaryRT(_destination.id);
        }
    }

    public class FinalBlitPass : ScriptableRenderPass
    {
        private readonly Material _blitMaterial;
        private RenderTargetHandle _source;

        public FinalBlitPass(RenderPassEvent evt, Material blitMaterial)
        {
            renderPassEvent = evt;
            _blitMaterial = blitMaterial;
        }

        public void Setup(RenderTextureDescriptor baseDescriptor, RenderTargetHandle colorHandle) => _source = colorHandle;

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            var cmd = CommandBufferPool.Get("Final Blit");
            cmd.Blit(_source.Identifier(), BuiltinRenderTextureType.CameraTarget, _blitMaterial);
            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
        }
    }
}
