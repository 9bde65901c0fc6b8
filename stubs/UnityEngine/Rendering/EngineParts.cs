// Stand-in for the members of Unity's Material, QualitySettings and SystemInfo that take
// rendering types (the rest of those classes is in Holders/): Material.SetBuffer keeps the
// buffer as a property; QualitySettings.renderPipeline is the quality level's pipeline asset;
// SystemInfo reports a desktop graphics device that supports every texture copy.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Material
    {
        public void SetBuffer(int nameID, GraphicsBuffer value) => SetValue(nameID, value);

        public void SetBuffer(string name, GraphicsBuffer value) => SetBuffer(Shader.PropertyToID(name), value);
    }

    public static partial class QualitySettings
    {
        /// <summary>The pipeline asset of the current quality level; null means GraphicsSettings.renderPipelineAsset is used.</summary>
        public static RenderPipelineAsset renderPipeline
        {
            get => GraphicsSettings.QualityRenderPipeline;
            set => GraphicsSettings.QualityRenderPipeline = value;
        }
    }

    public static partial class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Vulkan;

        public static CopyTextureSupport copyTextureSupport =>
            CopyTextureSupport.Basic | CopyTextureSupport.Copy3D | CopyTextureSupport.DifferentTypes |
            CopyTextureSupport.TextureToRT | CopyTextureSupport.RTToTexture;
    }
}
