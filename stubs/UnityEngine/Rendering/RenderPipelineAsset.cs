// Stand-in for Unity's RenderPipelineAsset, GraphicsSettings and the Core RP's CoreUtils: the
// pipeline asset in use is the quality level's one when set, else the graphics settings' one.
namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    public static class GraphicsSettings
    {
        /// <summary>Where QualitySettings.renderPipeline keeps its value (null when the quality level sets none).</summary>
        internal static RenderPipelineAsset QualityRenderPipeline;

        public static RenderPipelineAsset renderPipelineAsset { get; set; }

        public static RenderPipelineAsset defaultRenderPipeline
        {
            get => renderPipelineAsset;
            set => renderPipelineAsset = value;
        }

        public static RenderPipelineAsset currentRenderPipeline => QualityRenderPipeline != null ? QualityRenderPipeline : renderPipelineAsset;
    }

    public static class CoreUtils
    {
        public static Material CreateEngineMaterial(Shader shader)
        {
            if (shader == null)
            {
                Debug.LogError("Cannot create required material because shader is null");
                return null;
            }
            return new Material(shader);
        }

        public static Material CreateEngineMaterial(string shaderPath) => CreateEngineMaterial(Shader.Find(shaderPath));

        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }
    }
}
