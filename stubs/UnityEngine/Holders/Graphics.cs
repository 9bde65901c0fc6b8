// Stand-in for Unity's Graphics, Display, RenderSettings, QualitySettings, SystemInfo, DynamicGI,
// Caching and Resources: holders that keep what is set. Graphics.Blit and CopyTexture copy real
// pixels between textures that keep them (Texture2D, RenderTexture), Blit when they are read;
// nothing is drawn.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, Vector2.one, Vector2.zero);

        /// <summary>
        /// Fills dest with the source sampled at uv * scale + offset; dest becomes RenderTexture.active.
        /// The pixels are worked out when dest's pixels are first read, so a frame that nobody reads
        /// (a recorder's) costs nothing.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            RenderTexture.active = dest;
            if (source == null || dest == null) return;
            var from = source.SharedPixelData;
            if (from == null) return;

            int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
            var point = source.filterMode == FilterMode.Point;
            var repeat = source.wrapMode == TextureWrapMode.Repeat;
            dest.Draw(() =>
            {
                var to = new Color32[Math.Max(0, dw * dh)];
                for (var y = 0; y < dh; y++)
                for (var x = 0; x < dw; x++)
                {
                    var u = (x + 0.5f) / dw * scale.x + offset.x;
                    var v = (y + 0.5f) / dh * scale.y + offset.y;
                    to[y * dw + x] = point
                        ? Texel(from, sw, sh, (int)Math.Floor(u * sw), (int)Math.Floor(v * sh), repeat)
                        : Bilinear(from, sw, sh, u * sw - 0.5f, v * sh - 0.5f, repeat);
                }
                return to;
            });
        }

        private static Color32 Texel(Color32[] pixels, int w, int h, int x, int y, bool repeat)
        {
            x = repeat ? ((x % w) + w) % w : Math.Clamp(x, 0, w - 1);
            y = repeat ? ((y % h) + h) % h : Math.Clamp(y, 0, h - 1);
            return pixels[y * w + x];
        }

        private static Color32 Bilinear(Color32[] pixels, int w, int h, float tx, float ty, bool repeat)
        {
            int x0 = (int)Math.Floor(tx), y0 = (int)Math.Floor(ty);
            float fx = tx - x0, fy = ty - y0;
            Color bottom = Color.Lerp(Texel(pixels, w, h, x0, y0, repeat), Texel(pixels, w, h, x0 + 1, y0, repeat), fx);
            Color top = Color.Lerp(Texel(pixels, w, h, x0, y0 + 1, repeat), Texel(pixels, w, h, x0 + 1, y0 + 1, repeat), fx);
            return Color.Lerp(bottom, top, fy);
        }

        /// <summary>Copies the pixels where both textures keep pixels; the sizes must match, as in Unity.</summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            var from = src?.PixelData;
            if (from == null || dst == null || dst.PixelData == null) return;
            if (src.width != dst.width || src.height != dst.height)
            {
                Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes");
                return;
            }
            dst.PixelData = (Color32[])from.Clone();
        }
    }

    public class Display
    {
        private Display()
        {
        }

        public static Display main { get; } = new Display();

        public bool active => true;
        public bool requiresSrgbBlitToBackbuffer => false;

        public void Activate()
        {
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static float reflectionIntensity { get; set; } = 1f;
        public static Rendering.DefaultReflectionMode defaultReflectionMode { get; set; } = Rendering.DefaultReflectionMode.Skybox;
        public static Texture customReflection { get; set; }
    }

    public enum ColorSpace
    {
        Uninitialized = -1,
        Gamma = 0,
        Linear = 1,
    }

    /// <summary>Partial so that the rendering stand-in can add renderPipeline (a RenderPipelineAsset).</summary>
    public static partial class QualitySettings
    {
        /// <summary>The standalone player keeps the chosen level in its prefs, so it stays from run to run.</summary>
        private const string LevelKey = "UnityGraphicsQuality";

        /// <summary>Unity's six default levels; the last (Ultra) is the default for a desktop player.</summary>
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static int GetQualityLevel() => PlayerPrefs.GetInt(LevelKey, names.Length - 1);

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) =>
            PlayerPrefs.SetInt(LevelKey, Mathf.Clamp(index, 0, names.Length - 1));

        public static int antiAliasing { get; set; }
        public static ColorSpace activeColorSpace => ColorSpace.Linear;
        public static float shadowDistance { get; set; } = 150f;
    }

    public enum OperatingSystemFamily
    {
        Other,
        MacOSX,
        Windows,
        Linux,
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop,
    }

    /// <summary>This machine as a desktop player sees it. Partial so that the rendering stand-in can add graphicsDeviceType and copyTextureSupport.</summary>
    public static partial class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : string.Empty);

        public static bool usesReversedZBuffer => true;
        public static bool supportsMultisampleAutoResolve => false;
    }

    public static class DynamicGI
    {
        /// <summary>There is no lighting to update.</summary>
        public static void UpdateEnvironment()
        {
        }
    }

    public static class Caching
    {
        public static bool ready => true;

        /// <summary>The host's part: how many times a clear was asked for.</summary>
        public static int ClearCount { get; private set; }

        /// <summary>The stand-in caches no downloads, so there is always nothing left to clear.</summary>
        public static bool ClearCache()
        {
            ClearCount++;
            return true;
        }

        public static bool ClearCache(int expiration) => ClearCache();
    }

    public static class Resources
    {
        /// <summary>Memory is the .NET runtime's; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new DoneOperation();

        private sealed class DoneOperation : AsyncOperation
        {
            public DoneOperation() => Complete();
        }
    }
}
