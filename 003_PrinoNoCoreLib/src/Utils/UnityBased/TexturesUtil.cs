using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class TexturesUtil
    {
        public static Texture2D Copy(this RenderTexture source, TextureFormat format, bool mipChain)
        {
            var result = new Texture2D(source.width, source.height, format, mipChain);

            Copy(source, result);

            return result;
        }

        /// <summary>
        /// Reads the render texture's pixels into the texture, which must be at least as large.
        /// </summary>
        public static void Copy(RenderTexture source, Texture2D target)
        {
            var previous = RenderTexture.active;

            RenderTexture.active = source;
            target.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
            target.Apply();
            RenderTexture.active = previous;
        }

        public static void ApplyColors(Texture2D texture, Color32[] colors)
        {
            texture.SetPixels32(colors);
            texture.Apply();
        }

        public static Vector2Int GetTextureSize(this Texture texture)
        {
            return new Vector2Int(texture.width, texture.height);
        }
    }
}
