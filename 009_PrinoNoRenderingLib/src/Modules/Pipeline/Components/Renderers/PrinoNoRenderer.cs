/*
 * Forward renderer for the Universal pipeline that splits opaque and transparent drawing into
 * render-queue-range passes. Each frame it picks which of those passes to enqueue from a static
 * shader-quality tier and from whether the camera needs an opaque color copy. The constructor
 * builds every pass once and fixes the tier. Setup then, per camera, chooses the color target and
 * enqueues the pre-render pass, shadows, opaques, skybox, transparents, a layer-2 set and the
 * final blit. PrepareCameraTarget sets _activeCameraColorAttachment, the copy and blit passes read
 * it, and FinishRendering releases it.
 */
using JetBrains.Annotations;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering.Universal.Internal;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.RenderingLib.Constants;
using PrinoNo.RenderingLib.Model;
using PrinoNo.RenderingLib.Model.Interfaces;
using PrinoNo.RenderingLib.Model.Utils;
using PrinoNo.RenderingLib.Modules.Pipeline.Components.Passes;
using PrinoNo.RenderingLib.Modules.Pipeline.Model;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Data;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Pipeline.Model.Utils;
using Object = UnityEngine.Object;

namespace PrinoNo.RenderingLib.Modules.Pipeline.Components.Renderers {
    [PublicAPI]
    public sealed class PrinoNoRenderer : ScriptableRenderer {
        /// <summary>
        /// Names the profiling scope around allocation of the intermediate color texture.
        /// </summary>
        private static readonly ProfilingSampler ProfilingSamplerRenderTarget =
            new ProfilingSampler($"{nameof(PrinoNoRenderer)}.CreateCameraRenderTarget");
        /// <summary>
        /// Inclusive render-queue bounds. An adjacent pair such as 0–1499 plus 1500–1999 covers the
        /// same queues as 0–1999, so a tier can draw a span in one pass or split it at a boundary.
        /// </summary>
        private static readonly RenderQueueRange Range01499 = new RenderQueueRange(0, 1499);
        private static readonly RenderQueueRange Range01999 = new RenderQueueRange(0, 1999);
        private static readonly RenderQueueRange Range15001999 = new RenderQueueRange(1500, 1999);
        private static readonly RenderQueueRange Range2K2499 = new RenderQueueRange(2000, 2499);
        private static readonly RenderQueueRange Range2K2999 = new RenderQueueRange(2000, 2999);
        private static readonly RenderQueueRange Range2K5K = new RenderQueueRange(2000, 5000);
        private static readonly RenderQueueRange Range25002999 = new RenderQueueRange(2500, 2999);
        private static readonly RenderQueueRange Range25005K = new RenderQueueRange(2500, 5000);
        private static readonly RenderQueueRange Range3K5K = new RenderQueueRange(3000, 5000);
        /// <summary>
        /// Depth bits given to the intermediate color texture, so that it carries its own depth
        /// buffer.
        /// </summary>
        private const int DepthBufferBits = 32;
        
        private readonly RenderTargetHandle _cameraColorTexture;
        private readonly RenderTargetHandle _opaqueColor;
        private readonly MainLightShadowCasterPass _mainShadowsPass;
        private readonly AdditionalLightsShadowCasterPass _additionalShadowsPass;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass01499;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass01999;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass15001999;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass2K2499;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass2K2999;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass2K5K;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass25002999;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass25005K;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass3K5K;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass2K2499Layer2;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass2K5KLayer2;
        private readonly PrinoNoDrawObjectsPass _drawObjectsPass25005KLayer2;
        private readonly DrawSkyboxPass _drawSkyboxPass;
        private readonly CopyColorPass _copyColorPass;
        private readonly PreRenderPass _preRenderPass;
        private readonly DrawGizmosPass _drawGizmosPass;
        private readonly FinalBlitPass _finalBlitPass;
        private readonly ForwardLights _forwardLights;
        private readonly Material _blitMaterial;
        private readonly Material _blurMaterial;
        private readonly bool _drawGizmosWhenPlaying;
        private readonly bool _drawOwnGizmos;

        /// <summary>
        /// Holds either the intermediate _cameraColorTexture or RenderTargetHandle.CameraTarget,
        /// chosen per camera in PrepareCameraTarget and reset in FinishRendering.
        /// </summary>
        private RenderTargetHandle _activeCameraColorAttachment;

        /// <summary>
        /// Static, so every renderer instance shares the tier, and the most recent constructor's
        /// SetupQuality call decides it.
        /// </summary>
        private static ShadersQualityKind ShadersQuality { get; set; }

        public PrinoNoRenderer(PrinoNoRendererData data) : base(data) {
            // SetupQuality also changes global antialiasing, the MSAA sample count and shader
            // keywords, so constructing a renderer has project-wide effects.
            ShadersQuality = QualityUtil.SetupQuality();
            _forwardLights = new ForwardLights();
            _blitMaterial = CoreUtils.CreateEngineMaterial(data._blitShader);
            _blurMaterial = CoreUtils.CreateEngineMaterial(data._blurShader);
            _drawGizmosWhenPlaying = data._drawGizmosWhenPlaying;
            _drawOwnGizmos = data._drawOwnGizmos;
            _preRenderPass = new PreRenderPass(RenderPassEvent.BeforeRendering, data._preRenderWidth, data._preRenderHeight);
            _mainShadowsPass = new MainLightShadowCasterPass(RenderPassEvent.BeforeRenderingShadows);
            _additionalShadowsPass = new AdditionalLightsShadowCasterPass(RenderPassEvent.BeforeRenderingShadows);
            // Opaque ranges get layer mask 3 (bits 1 and 2) and false as the third argument.
            // Transparent ranges get mask 1. The three Layer2 passes repeat transparent ranges
            // with mask 2 at AfterRenderingTransparents.
            _drawObjectsPass01499 = new PrinoNoDrawObjectsPass(RenderPassEvent.BeforeRenderingOpaques, Range01499, false, enableLayers: 3u);
            _drawObjectsPass01999 = new PrinoNoDrawObjectsPass(RenderPassEvent.BeforeRenderingOpaques, Range01999, false, enableLayers: 3u);
            _drawObjectsPass15001999 = new PrinoNoDrawObjectsPass(RenderPassEvent.BeforeRenderingOpaques, Range15001999, false, enableLayers: 3u);
            _drawObjectsPass2K2499 = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingSkybox, Range2K2499, true, enableLayers: 1u);
            _drawObjectsPass2K2999 = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingSkybox, Range2K2999, true, enableLayers: 1u);
            _drawObjectsPass2K5K = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingSkybox, Range2K5K, true, enableLayers: 1u);
            _drawObjectsPass25002999 = new PrinoNoDrawObjectsPass(RenderPassEvent.BeforeRenderingTransparents, Range25002999, true, enableLayers: 1u);
            _drawObjectsPass25005K = new PrinoNoDrawObjectsPass(RenderPassEvent.BeforeRenderingTransparents, Range25005K, true, enableLayers: 1u);
            _drawObjectsPass3K5K = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingTransparents, Range3K5K, true, enableLayers: 1u);
            _drawObjectsPass2K2499Layer2 = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingTransparents, Range2K2499, true, enableLayers: 2u);
            _drawObjectsPass2K5KLayer2 = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingTransparents, Range2K5K, true, enableLayers: 2u);
            _drawObjectsPass25005KLayer2 = new PrinoNoDrawObjectsPass(RenderPassEvent.AfterRenderingTransparents, Range25005K, true, enableLayers: 2u);
            _drawSkyboxPass = new DrawSkyboxPass(RenderPassEvent.BeforeRenderingSkybox);
            _copyColorPass = new CopyColorPass(RenderPassEvent.BeforeRenderingTransparents, _blurMaterial, _blurMaterial);
            _drawGizmosPass = new DrawGizmosPass(RenderPassEvent.AfterRenderingTransparents);
            // AfterRendering + 1 sorts this blit after every pass registered at AfterRendering
            // itself.
            _finalBlitPass = new FinalBlitPass(RenderPassEvent.AfterRendering + 1, _blitMaterial);
            
            // Init turns these shader property names into the ids used later for the temporary
            // texture and the copy destination.
            _cameraColorTexture.Init("_CameraColorTexture");
            _opaqueColor.Init("_CameraOpaqueTexture");
            supportedRenderingFeatures = new RenderingFeatures();
            // Publishes the asset's blur settings as the global shader blur values.
            RenderingPipelineModel.ChangeDefaultBlur(data._defaultBlur);
            SetupCameraDepthTexture();
        }

        public override void Setup(ScriptableRenderContext context, ref RenderingData renderingData) {
            var camera = renderingData.cameraData.camera;
            var isSceneViewCamera = renderingData.cameraData.isSceneViewCamera;
            var targetDescriptor = renderingData.cameraData.cameraTargetDescriptor;
            // Computed first because it decides both whether an intermediate color texture is
            // created and how the transparents are split around the copy.
            var needCopyColor = RequiresCopyColor(ref renderingData.cameraData);

            PrepareCameraTarget(context, needCopyColor, ref renderingData.cameraData, ref targetDescriptor);
            // URP sorts enqueued passes stably by renderPassEvent, so the call order below matters
            // only among passes that share an event.
            EnqueuePreRender(camera);
            EnqueueShadows(ref renderingData);
            EnqueueAllOpaqueSorted();
            EnqueueSkybox(camera);
            EnqueueAllTransparentSorted(needCopyColor, isSceneViewCamera);
            EnqueueLayer2();
            EnqueueGizmos();
            EnqueueFinal(ref targetDescriptor);
        }

        public override void SetupLights(ScriptableRenderContext context, ref RenderingData renderingData) {
            _forwardLights.Setup(context, ref renderingData);
        }

        public override void SetupCullingParameters(ref ScriptableCullingParameters cullingParameters, ref CameraData cameraData) {
            var maxShadowDistanceIsIsZero = Mathf.Approximately(cameraData.maxShadowDistance, 0f);
            var shadowsAreDisabled = !UniversalRenderPipeline.asset.supportsMainLightShadows
                                     && !UniversalRenderPipeline.asset.supportsAdditionalLightShadows;
            
            // Shadow casters are dropped from culling when neither main nor additional light
            // shadows are supported, or when the shadow distance is about zero.
            if (shadowsAreDisabled || maxShadowDistanceIsIsZero) {
                cullingParameters.cullingOptions &= ~CullingOptions.ShadowCasters;
            }

            // One slot above the additional-light limit leaves room for the main light.
            cullingParameters.maximumVisibleLights = UniversalRenderPipeline.maxVisibleAdditionalLights + 1;
            cullingParameters.shadowDistance = cameraData.maxShadowDistance;
        }

        public override void FinishRendering(CommandBuffer cmd) {
            // Only an intermediate texture was allocated with GetTemporaryRT. Resetting the handle
            // keeps a later call from releasing it twice.
            if (_activeCameraColorAttachment != RenderTargetHandle.CameraTarget) {
                cmd.ReleaseTemporaryRT(_activeCameraColorAttachment.id);
                _activeCameraColorAttachment = RenderTargetHandle.CameraTarget;
            }
        }

        protected override void Dispose(bool disposing) {
            // Destroys the two materials the constructor made with CoreUtils.CreateEngineMaterial.
            CoreUtils.Destroy(_blitMaterial);
            CoreUtils.Destroy(_blurMaterial);
        }

        private void PrepareCameraTarget(ScriptableRenderContext context,
                                         bool needCopyColor,
                                         ref CameraData cameraData,
                                         ref RenderTextureDescriptor targetDescriptor) {
            // An intermediate texture is used when the opaque copy or any condition in
            // RequiresIntermediateColorTexture calls for it. Preview cameras are the exception and
            // always draw straight to the camera target.
            var createColorTexture = (needCopyColor
                                      || RequiresIntermediateColorTexture(ref cameraData))
                                     && !cameraData.isPreviewCamera;
            _activeCameraColorAttachment = createColorTexture ? _cameraColorTexture : RenderTargetHandle.CameraTarget;

            if (createColorTexture) {
                CreateCameraRenderTarget(context, ref targetDescriptor);
            }

            // Depth stays on the built-in camera target in both cases.
            ConfigureCameraTarget(_activeCameraColorAttachment.Identifier(), BuiltinRenderTextureType.CameraTarget);
        }

        private void CreateCameraRenderTarget(ScriptableRenderContext context, ref RenderTextureDescriptor descriptor) {
            var cmd = CommandBufferPool.Get();

            using (new ProfilingScope(cmd, ProfilingSamplerRenderTarget)) {
                // RenderTextureDescriptor is a struct, so these edits touch only the local copy;
                // the caller's descriptor, later passed to the final blit, keeps its own mip and
                // depth settings.
                var colorDescriptor = descriptor;
                colorDescriptor.useMipMap = false;
                colorDescriptor.autoGenerateMips = false;
                colorDescriptor.depthBufferBits = DepthBufferBits;
                cmd.GetTemporaryRT(_activeCameraColorAttachment.id, colorDescriptor, FilterMode.Bilinear);
            }

            context.ExecuteCommandBuffer(cmd);
            CommandBufferPool.Release(cmd);
        }

        private void EnqueuePreRender(Object camera) {
            // Pre-render handlers run only for the camera that GetMainCamera returns. Because the
            // parameter is an Object, Unity's equality operator does the comparison.
            if (camera == CamerasModule.GetMainCamera()) {
                EnqueuePass(_preRenderPass);
            }
        }

        private void EnqueueShadows(ref RenderingData renderingData) {
            // Each shadow pass's Setup reports whether it has work this frame, and only then is
            // the pass enqueued.
            if (_mainShadowsPass.Setup(ref renderingData)) {
                EnqueuePass(_mainShadowsPass);
            }

            if (_additionalShadowsPass.Setup(ref renderingData)) {
                EnqueuePass(_additionalShadowsPass);
            }
        }

        private void EnqueueAllOpaqueSorted() {
            // Below Ultra, one 0–1999 pass draws every opaque queue. Ultra splits at 1500 and
            // passes true only for the 1500–1999 part.
            if (ShadersQuality < ShadersQualityKind.Ultra) {
                EnqueueDraw(_drawObjectsPass01999);
                return;
            }
            
            EnqueueDraw(_drawObjectsPass01499);
            EnqueueDraw(_drawObjectsPass15001999, true);
        }

        /// <summary>
        /// Setup runs before every enqueue because the same pass objects are reused across cameras
        /// and frames, so each flag from a previous use is overwritten.
        /// </summary>
        private void EnqueueDraw(PrinoNoDrawObjectsPass pass, bool useAlphaToMask = false) {
            pass.Setup(useAlphaToMask);
            EnqueuePass(pass);
        }

        private void EnqueueSkybox(Camera camera) {
            // The skybox pass is enqueued only for cameras that clear to the skybox.
            if (camera.clearFlags == CameraClearFlags.Skybox) {
                EnqueuePass(_drawSkyboxPass);
            }
        }

        /// <summary>
        /// Every branch covers queues 2000–5000 exactly once. Below Ultra without copy: 2000–5000.
        /// Ultra with copy: 2000–2499, 2500–2999, the copy, then 3000–5000. Ultra without copy:
        /// 2000–2499 and 2500–5000. The remaining case is below Ultra with copy, which
        /// RequiresCopyColor limits to Medium: 2000–2999, the copy, then 3000–5000.
        /// </summary>
        private void EnqueueAllTransparentSorted(bool needCopyColor, bool isSceneViewCamera) {
            if (ShadersQuality < ShadersQualityKind.Ultra && !needCopyColor) {
                EnqueueDraw(_drawObjectsPass2K5K);
                return;
            }
            
            // The 2500–2999 draw and the copy share BeforeRenderingTransparents, and enqueuing the
            // draw first keeps it ahead of the copy.
            if (ShadersQuality >= ShadersQualityKind.Ultra & needCopyColor) {
                EnqueueDraw(_drawObjectsPass2K2499, true);
                EnqueueDraw(_drawObjectsPass25002999);
                EnqueueCopyColorPass(isSceneViewCamera);
                EnqueueDraw(_drawObjectsPass3K5K);
                return;
            }
            
            if (ShadersQuality >= ShadersQualityKind.Ultra) {
                EnqueueDraw(_drawObjectsPass2K2499, true);
                EnqueueDraw(_drawObjectsPass25005K);
                return;
            }

            EnqueueDraw(_drawObjectsPass2K2999);
            EnqueueCopyColorPass(isSceneViewCamera);
            EnqueueDraw(_drawObjectsPass3K5K);

        }

        /// <summary>
        /// All layer-2 passes run at AfterRenderingTransparents. Ultra splits at 2500 and passes
        /// true for the first part; other tiers draw 2000–5000 in one pass.
        /// </summary>
        private void EnqueueLayer2() {
            if (ShadersQuality >= ShadersQualityKind.Ultra) {
                EnqueueDraw(_drawObjectsPass2K2499Layer2, true);
                EnqueueDraw(_drawObjectsPass25005KLayer2);
                return;
            }
            
            EnqueueDraw(_drawObjectsPass2K5KLayer2);
        }

        private void EnqueueGizmos() {
        }

        private void EnqueueCopyColorPass(bool isSceneViewCamera) {
            // The scene view copies at full resolution; other cameras copy with 4x bilinear
            // downsampling.
            var descriptor = isSceneViewCamera ? Downsampling.None : Downsampling._4xBilinear;
            // The source is the active color attachment, which PrepareCameraTarget made the
            // intermediate texture whenever a copy is needed, except for preview cameras.
            _copyColorPass.Setup(_activeCameraColorAttachment.Identifier(), _opaqueColor, descriptor);
            EnqueuePass(_copyColorPass);
        }

        private void EnqueueFinal(ref RenderTextureDescriptor targetDescriptor) {
            // Only an intermediate texture needs blitting to the screen; with the camera target
            // active, the frame is already there.
            if (_activeCameraColorAttachment != RenderTargetHandle.CameraTarget) {
                _finalBlitPass.Setup(targetDescriptor, _activeCameraColorAttachment);
                EnqueuePass(_finalBlitPass);
            }
        }

        /// <summary>
        /// Binds a constant global depth texture at the far plane: black (0) where the platform
        /// uses reversed Z, in which far is 0, and white (1) otherwise.
        /// </summary>
        private static void SetupCameraDepthTexture() {
            var texture = SystemInfo.usesReversedZBuffer ? Texture2D.blackTexture : Texture2D.whiteTexture;
            Shader.SetGlobalTexture(ShadersProperties.IdCameraDepthTexture, texture);
        }

        /// <summary>
        /// Example: a game camera drawing to the screen at renderScale 0.75 returns true through
        /// hasRenderScale. The same camera with a targetTexture returns true only for
        /// post-processing, explicit AA or a non-default viewport.
        /// </summary>
        private static bool RequiresIntermediateColorTexture(ref CameraData cameraData) {
            var isSceneViewCamera = cameraData.isSceneViewCamera;
            var cameraTargetDescriptor = cameraData.cameraTargetDescriptor;
            var hasRenderScale = !Mathf.Approximately(cameraData.renderScale, 1f);
            var isNonDefaultRenderTarget = cameraTargetDescriptor.dimension != TextureDimension.Tex2D;
            var requiredExplicitAa = RequiresExplicitAa(cameraTargetDescriptor.msaaSamples);
            var isOffscreenTexture = cameraData.targetTexture != null && !isSceneViewCamera;
            var colorSpaceIsLinear = QualitySettings.activeColorSpace == ColorSpace.Linear;
            var requiresSrgBlitToBackBuffer = Display.main.requiresSrgbBlitToBackbuffer;
            var hasActiveColorSpaceToSrgb = colorSpaceIsLinear && requiresSrgBlitToBackBuffer;
            var requiresRenderTexture = cameraData.postProcessEnabled || requiredExplicitAa || !cameraData.isDefaultViewport;
            
            if (isOffscreenTexture)
                return requiresRenderTexture;
            
            return requiresRenderTexture || isSceneViewCamera || hasRenderScale || cameraData.isHdrEnabled
                   || isNonDefaultRenderTarget || hasActiveColorSpaceToSrgb;
        }

        /// <summary>
        /// More than 1 MSAA sample needs an explicit resolve, except on mobile Metal devices that
        /// support automatic resolve. For example, 4 samples on desktop gives true and 1 sample
        /// gives false.
        /// </summary>
        private static bool RequiresExplicitAa(int aaSamples) {
            var isMobileMetalDevice = SystemInfo.supportsMultisampleAutoResolve
                       && SystemInfo.graphicsDeviceType == GraphicsDeviceType.Metal
                       && Application.isMobilePlatform;
            return aaSamples > 1 && !isMobileMetalDevice;
        }

        /// <summary>
        /// A copy is needed only at Medium tier or above, with RequiredRender4K5K set and the
        /// camera asking for the opaque texture.
        /// </summary>
        private static bool RequiresCopyColor(ref CameraData cameraData) {
            return ShadersQuality >= ShadersQualityKind.Medium
                   && RenderingPipelineModel.RequiredRender4K5K
                   && cameraData.requiresOpaqueTexture;
        }
    }
}
