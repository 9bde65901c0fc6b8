// Stand-in for URP's per-camera data (CameraData, LightData, ShadowData, RenderingData), the
// RenderPassEvent order with URP's numeric values, RenderTargetHandle, Downsampling and
// RenderingUtils. Plain values that the host fills in before it renders a camera.
using System;

namespace UnityEngine.Rendering.Universal
{
    public enum RenderPassEvent
    {
        BeforeRendering = 0,
        BeforeRenderingShadows = 50,
        AfterRenderingShadows = 100,
        BeforeRenderingPrepasses = 150,
        AfterRenderingPrePasses = 200,
        BeforeRenderingOpaques = 250,
        AfterRenderingOpaques = 300,
        BeforeRenderingSkybox = 350,
        AfterRenderingSkybox = 400,
        BeforeRenderingTransparents = 450,
        AfterRenderingTransparents = 500,
        BeforeRenderingPostProcessing = 550,
        AfterRenderingPostProcessing = 600,
        AfterRendering = 1000,
    }

    public enum Downsampling
    {
        None,
        _2xBilinear,
        _4xBox,
        _4xBilinear,
    }

    public struct CameraData
    {
        private Matrix4x4 _viewMatrix;
        private Matrix4x4 _projectionMatrix;

        public Camera camera;
        public RenderTextureDescriptor cameraTargetDescriptor;
        public RenderTexture targetTexture;
        public float renderScale;
        public float maxShadowDistance;
        public bool isSceneViewCamera;
        public bool isPreviewCamera;
        public bool isDefaultViewport;
        public bool isHdrEnabled;
        public bool postProcessEnabled;
        public bool requiresOpaqueTexture;
        public bool requiresDepthTexture;
        public bool clearDepth;
        public SortingCriteria defaultOpaqueSortFlags;

        /// <summary>The host's part: sets the matrices that GetViewMatrix and GetGPUProjectionMatrix return.</summary>
        public void SetViewAndProjectionMatrix(Matrix4x4 viewMatrix, Matrix4x4 projectionMatrix)
        {
            _viewMatrix = viewMatrix;
            _projectionMatrix = projectionMatrix;
        }

        /// <summary>
        /// viewIndex is ignored here, so every view gets the same matrix; URP uses it to pick each
        /// eye's matrix when rendering for XR.
        /// </summary>
        public Matrix4x4 GetViewMatrix(int viewIndex = 0) => _viewMatrix;

        /// <summary>The projection as the graphics API wants it; the stand-in has no API, so it is the projection itself.</summary>
        public Matrix4x4 GetGPUProjectionMatrix(int viewIndex = 0) => _projectionMatrix;
    }

    public struct LightData
    {
        public int mainLightIndex;
        public int additionalLightsCount;
        public int maxPerObjectAdditionalLightsCount;
        public bool supportsAdditionalLights;
    }

    public struct ShadowData
    {
        public bool supportsMainLightShadows;
        public bool supportsAdditionalLightShadows;
        public int mainLightShadowmapWidth;
        public int mainLightShadowmapHeight;
    }

    public struct RenderingData
    {
        public CullingResults cullResults;
        public CameraData cameraData;
        public LightData lightData;
        public ShadowData shadowData;
        public bool supportsDynamicBatching;
        public bool postProcessingEnabled;
    }

    public struct RenderTargetHandle : IEquatable<RenderTargetHandle>
    {
        public static readonly RenderTargetHandle CameraTarget = new RenderTargetHandle { id = -1 };

        public int id { get; set; }

        public void Init(string shaderProperty) => id = Shader.PropertyToID(shaderProperty);

        /// <summary>The camera target for CameraTarget's id, else the temporary texture named by the shader property id.</summary>
        public RenderTargetIdentifier Identifier() =>
            id == -1 ? new RenderTargetIdentifier(BuiltinRenderTextureType.CameraTarget) : new RenderTargetIdentifier(id);

        public bool Equals(RenderTargetHandle other) => id == other.id;

        public override bool Equals(object obj) => obj is RenderTargetHandle other && Equals(other);

        public override int GetHashCode() => id;

        public static bool operator ==(RenderTargetHandle a, RenderTargetHandle b) => a.id == b.id;

        public static bool operator !=(RenderTargetHandle a, RenderTargetHandle b) => a.id != b.id;
    }

    public static class RenderingUtils
    {
        /// <summary>
        /// setInverseMatrices is ignored and only the command buffer's view and projection are set;
        /// URP's version also sets the view, projection and view-projection shader globals, and
        /// their inverses when the flag is true.
        /// </summary>
        public static void SetViewAndProjectionMatrices(CommandBuffer cmd, Matrix4x4 viewMatrix, Matrix4x4 projectionMatrix, bool setInverseMatrices) =>
            cmd.SetViewProjectionMatrices(viewMatrix, projectionMatrix);
    }
}
