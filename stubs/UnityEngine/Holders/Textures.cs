// Stand-in for Unity's RenderTexture, Cubemap and WebCamTexture: holders that keep their size and
// settings. A RenderTexture keeps pixels, so Graphics.Blit/CopyTexture and Texture2D.ReadPixels
// move real pixels through it; nothing renders into it. A WebCamTexture plays a blank frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        ARGB2101010 = 8,
        DefaultHDR = 9,
        ARGBFloat = 11,
        RGFloat = 12,
        RGHalf = 13,
        RFloat = 14,
        RHalf = 15,
        R8 = 16,
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> FreeTemporaries = new List<RenderTexture>();
        private Color32[] _pixels;
        private Func<Color32[]> _drawn;
        // As in Texture2D: a member-by-member copy takes its own pixels before the first access.
        private object _owner;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth, other.format)
        {
            antiAliasing = other.antiAliasing;
            useMipMap = other.useMipMap;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        /// <summary>Its pixels are only replaced, never changed in place, so a reader may keep them.</summary>
        internal override Color32[] PixelData
        {
            get
            {
                if (_drawn != null)
                {
                    _pixels = _drawn();
                    _drawn = null;
                }
                if (_pixels == null || _pixels.Length != width * height) _pixels = new Color32[Math.Max(0, width * height)];
                else if (!ReferenceEquals(_owner, this)) _pixels = (Color32[])_pixels.Clone();
                _owner = this;
                return _pixels;
            }
            set
            {
                _pixels = value;
                _drawn = null;
                _owner = this;
            }
        }

        /// <summary>Pixels drawn into it, worked out when first read.</summary>
        internal void Draw(Func<Color32[]> pixels) => _drawn = pixels;

        public bool Create()
        {
            _ = PixelData;
            return true;
        }

        /// <summary>Frees the pixels, as Unity frees the GPU memory; the next use starts from blank.</summary>
        public void Release() => (_pixels, _drawn) = (null, null);

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);

        /// <summary>A released temporary of the same size and format is reused, as in Unity's pool.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, int antiAliasing = 1)
        {
            var reused = FreeTemporaries.Find(t => t.width == width && t.height == height && t.depth == depthBuffer &&
                                                   t.format == format && t.antiAliasing == antiAliasing && t != null);
            if (reused != null)
            {
                FreeTemporaries.Remove(reused);
                return reused;
            }
            return new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing, name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !FreeTemporaries.Contains(temp)) FreeTemporaries.Add(temp);
        }
    }

    public sealed class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            this.width = width;
            height = width;
            this.format = format;
        }

        public TextureFormat format { get; }
    }

    public enum WebCamKind
    {
        WideAngle = 1,
        Telephoto = 2,
        ColorAndDepth = 3,
        UltraWideAngle = 4,
    }

    public struct WebCamDevice
    {
        internal WebCamDevice(string name) => this.name = name;

        public string name { get; }
        public WebCamKind kind => WebCamKind.WideAngle;
    }

    /// <summary>One stand-in camera that plays a blank (opaque black) frame of the requested size, 640x480 by default.</summary>
    public sealed class WebCamTexture : Texture
    {
        private const int NotStartedSize = 16;

        public WebCamTexture() : this(null, 0, 0)
        {
        }

        public WebCamTexture(string deviceName) : this(deviceName, 0, 0)
        {
        }

        public WebCamTexture(int requestedWidth, int requestedHeight) : this(null, requestedWidth, requestedHeight)
        {
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS = 30)
        {
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
        }

        public static WebCamDevice[] devices => new[] { new WebCamDevice("Stand-in Camera") };

        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>16 until the camera plays, as in Unity; then the requested size.</summary>
        public override int width
        {
            get => isPlaying ? (requestedWidth > 0 ? requestedWidth : 640) : NotStartedSize;
            set { }
        }

        public override int height
        {
            get => isPlaying ? (requestedHeight > 0 ? requestedHeight : 480) : NotStartedSize;
            set { }
        }

        internal override Color32[] PixelData
        {
            get => GetPixels32();
            set { }
        }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;

        public Color32[] GetPixels32() => GetPixels32(null);

        public Color32[] GetPixels32(Color32[] colors)
        {
            var count = width * height;
            if (colors == null || colors.Length < count) colors = new Color32[count];
            for (var i = 0; i < count; i++) colors[i] = new Color32(0, 0, 0, 255);
            return colors;
        }
    }
}
