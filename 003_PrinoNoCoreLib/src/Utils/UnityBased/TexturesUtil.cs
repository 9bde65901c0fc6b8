using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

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

        /// <summary>
        /// Downloads a texture on the holder; onLoaded gets null when it fails. With a cache path,
        /// a file there is used instead of the download, and a download is written there.
        /// </summary>
        public static Coroutine LoadTexture(this MonoBehaviour holder, string cachePath, string url, Action<Texture2D> onLoaded)
        {
            return holder.StartCoroutine(LoadTextureCoroutine(cachePath, url, onLoaded));
        }

        private static IEnumerator LoadTextureCoroutine(string cachePath, string url, Action<Texture2D> onLoaded)
        {
            var useCache = !string.IsNullOrEmpty(cachePath);

            if (useCache && File.Exists(cachePath))
            {
                var cached = new Texture2D(2, 2);
                cached.LoadImage(File.ReadAllBytes(cachePath));
                onLoaded?.Invoke(cached);
                yield break;
            }

            using var request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();

            var texture = request.result == UnityWebRequest.Result.Success ? DownloadHandlerTexture.GetContent(request) : null;

            if (texture != null && useCache)
                File.WriteAllBytes(cachePath, texture.EncodeToPNG());

            onLoaded?.Invoke(texture);
        }
    }
}
