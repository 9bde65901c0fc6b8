/*
 * Full shader paths as passed to Shader.Find. Shaders looks up the PrinoNo lit and unlit ones, and
 * the last three name stock URP shaders.
 */
namespace PrinoNo.RenderingLib.Constants
{
    public static class ShadersNames
    {
        public const string PrinoNoLit = "Universal Render Pipeline/PrinoNo/Lit";
        public const string PrinoNoUnlit = "Universal Render Pipeline/PrinoNo/Unlit";

        public const string CombineUniversalTexture =
            "Universal Render Pipeline/PrinoNo/Utils/CombineUniversalTexture";

        public const string UrpLit = "Universal Render Pipeline/Lit";
        public const string UrpUnlit = "Universal Render Pipeline/Unlit";
        public const string UrpSimpleLit = "Universal Render Pipeline/Simple Lit";
    }
}
