// Stand-in for URP's UniversalRenderPipeline (its static settings, and RenderSingleCamera, which
// runs the asset's renderer for one camera: culling parameters, Setup, then the passes) and
// UniversalRenderPipelineAsset (the pipeline settings and the renderer data it builds its
// renderer from). The asset in use is GraphicsSettings.currentRenderPipeline.
namespace UnityEngine.Rendering.Universal
{
    public sealed class UniversalRenderPipeline
    {
        private UniversalRenderPipeline()
        {
        }

        public static UniversalRenderPipelineAsset asset => GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset;

        /// <summary>How many additional lights a camera may see: fewer on mobile players, as in URP.</summary>
        public static int maxVisibleAdditionalLights => Application.isMobilePlatform ? 32 : 256;

        /// <summary>Renders one camera with the current asset's renderer; nothing happens without an asset or renderer.</summary>
        public static void RenderSingleCamera(ScriptableRenderContext context, Camera camera)
        {
            var renderer = asset?.scriptableRenderer;
            if (renderer == null || camera == null) return;
            var settings = asset;
            var target = camera.targetTexture;
            var descriptor = target != null
                ? new RenderTextureDescriptor(target.width, target.height, 32)
                : new RenderTextureDescriptor(camera.pixelWidth, camera.pixelHeight, 32);
            descriptor.msaaSamples = camera.allowMSAA ? settings.msaaSampleCount : 1;
            // Light data holds only a main-light index taken from RenderSettings.sun, with no
            // additional lights, and the shadow map sizes stay 0; URP takes these from the culled
            // visible lights and the asset.
            var renderingData = new RenderingData
            {
                cameraData = new CameraData
                {
                    camera = camera,
                    cameraTargetDescriptor = descriptor,
                    targetTexture = target,
                    renderScale = settings.renderScale,
                    maxShadowDistance = Mathf.Min(settings.shadowDistance, camera.farClipPlane),
                    isSceneViewCamera = camera.cameraType == CameraType.SceneView,
                    isPreviewCamera = camera.cameraType == CameraType.Preview,
                    isDefaultViewport = camera.rect == new Rect(0f, 0f, 1f, 1f),
                    isHdrEnabled = camera.allowHDR && settings.supportsHDR,
                    requiresOpaqueTexture = settings.supportsCameraOpaqueTexture,
                    requiresDepthTexture = settings.supportsCameraDepthTexture,
                    defaultOpaqueSortFlags = SortingCriteria.CommonOpaque,
                },
                lightData = new LightData { mainLightIndex = RenderSettings.sun != null ? 0 : -1 },
                shadowData = new ShadowData
                {
                    supportsMainLightShadows = settings.supportsMainLightShadows,
                    supportsAdditionalLightShadows = settings.supportsAdditionalLightShadows,
                },
                supportsDynamicBatching = settings.supportsDynamicBatching,
            };
            renderingData.cameraData.SetViewAndProjectionMatrix(camera.worldToCameraMatrix, camera.projectionMatrix);

            var cullingParameters = new ScriptableCullingParameters
            {
                cullingOptions = CullingOptions.NeedsLighting | CullingOptions.ShadowCasters |
                                 (camera.useOcclusionCulling ? CullingOptions.OcclusionCull : CullingOptions.None),
                cullingMask = camera.cullingMask,
            };
            // The parameters are never passed to context.Cull, so cullResults stays default; URP
            // culls with them and stores the results before Setup.
            renderer.SetupCullingParameters(ref cullingParameters, ref renderingData.cameraData);
            renderer.Setup(context, ref renderingData);
            renderer.Execute(context, ref renderingData);
            context.Submit();
        }
    }

    /// <summary>Settings are plain read-write values here so that a host or test can choose them.</summary>
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        [SerializeField] private ScriptableRendererData[] m_RendererDataList = new ScriptableRendererData[1];
        [SerializeField] private int m_DefaultRendererIndex;
        private ScriptableRenderer[] _renderers;

        public int msaaSampleCount { get; set; } = 1;
        public float renderScale { get; set; } = 1f;
        public bool supportsHDR { get; set; } = true;
        public bool supportsCameraOpaqueTexture { get; set; }
        public bool supportsCameraDepthTexture { get; set; }
        public bool supportsMainLightShadows { get; set; } = true;
        public bool supportsAdditionalLightShadows { get; set; }
        public float shadowDistance { get; set; } = 50f;
        public bool supportsDynamicBatching { get; set; }

        public static UniversalRenderPipelineAsset Create(ScriptableRendererData rendererData = null)
        {
            var instance = CreateInstance<UniversalRenderPipelineAsset>();
            instance.m_RendererDataList[0] = rendererData;
            return instance;
        }

        /// <summary>The default renderer, built from its renderer data on first use.</summary>
        public ScriptableRenderer scriptableRenderer => GetRenderer(m_DefaultRendererIndex);

        public ScriptableRenderer GetRenderer(int index)
        {
            // An index of -1 gives null here; URP's asset reads -1 as the default renderer.
            if (index < 0 || index >= m_RendererDataList.Length || m_RendererDataList[index] == null) return null;
            _renderers ??= new ScriptableRenderer[m_RendererDataList.Length];
            return _renderers[index] ??= m_RendererDataList[index].InternalCreateRenderer();
        }
    }
}
