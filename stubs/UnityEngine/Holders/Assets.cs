// Stand-in for Unity's Texture, Texture2D, Sprite, Shader and Material: plain holders that keep
// what is set (sizes, pixels, properties, keywords) and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGBAHalf = 17,
        BGRA32 = 14,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>The pixels that Graphics.Blit/CopyTexture and ReadPixels copy, bottom row first; null where none are kept.</summary>
        internal virtual Color32[] PixelData
        {
            get => null;
            set { }
        }

        /// <summary>The pixels, for a reader that keeps them: the texture changes its own copy from now on.</summary>
        internal virtual Color32[] SharedPixelData => PixelData;
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;
        // Object.Instantiate copies an asset member by member; the copy notices that it does not
        // own the pixel array yet and takes its own before the first access.
        private object _owner;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            _pixels = new Color32[Math.Max(0, width * height)];
            _owner = this;
        }

        public TextureFormat format { get; internal set; }

        private Color32[] Pixels
        {
            get
            {
                if (!ReferenceEquals(_owner, this))
                {
                    _pixels = (Color32[])_pixels.Clone();
                    _owner = this;
                }
                return _pixels;
            }
            set
            {
                _pixels = value;
                _owner = this;
            }
        }

        internal override Color32[] PixelData
        {
            get => Pixels;
            set => Pixels = value;
        }

        internal override Color32[] SharedPixelData
        {
            get
            {
                var pixels = Pixels;
                _owner = null;
                return pixels;
            }
        }

        public static Texture2D whiteTexture { get; } = Filled(Color.white);

        public static Texture2D blackTexture { get; } = Filled(Color.black);

        private static Texture2D Filled(Color color)
        {
            var texture = new Texture2D(4, 4);
            texture.SetPixels32(Array.ConvertAll(texture._pixels, _ => (Color32)color));
            return texture;
        }

        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels32(Color32[] colors) => Pixels = Fit(colors);

        private Color32[] Fit(Color32[] colors)
        {
            var count = width * height;
            if (colors == null || colors.Length < count)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available");
            var copy = new Color32[count];
            Array.Copy(colors, copy, count);
            return copy;
        }

        /// <summary>Copies a rectangle of RenderTexture.active (bottom-left origin) into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var active = RenderTexture.active;
            var from = active != null ? active.PixelData : null;
            var sourceWidth = active != null ? active.width : Screen.width;
            var sourceHeight = active != null ? active.height : Screen.height;
            var pixels = Pixels;
            for (var y = 0; y < (int)source.height; y++)
            for (var x = 0; x < (int)source.width; x++)
            {
                int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                // Pixels outside either texture are skipped silently here; Unity reports an error
                // when the rectangle reads outside the source.
                if (sx < 0 || sy < 0 || sx >= sourceWidth || sy >= sourceHeight || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                // With no active render texture, the screen reads as opaque black here, whereas
                // Unity reads the real screen buffer.
                pixels[dy * width + dx] = from != null ? from[sy * sourceWidth + sx] : new Color32(0, 0, 0, 255);
            }
        }

        public void Apply()
        {
        }

        /// <summary>
        /// makeNoLongerReadable is ignored, so the pixels stay readable here; in Unity, reading or
        /// setting pixels after such a call throws because the texture is no longer readable.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        public bool Resize(int w, int h)
        {
            width = w;
            height = h;
            Pixels = new Color32[w * h];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// Bounds here are the rect's pixel size centred on the origin; Unity divides the size by
        /// pixels per unit and offsets the centre by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>
        /// Both the pivot and pixelsPerUnit are dropped, so only the texture and rect are kept.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
        internal static readonly HashSet<string> GlobalKeywords = new HashSet<string>();
        internal static readonly Dictionary<int, object> GlobalValues = new Dictionary<int, object>();

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out var id)) Ids[name] = id = Ids.Count + 1;
                return id;
            }
        }

        /// <summary>Every shader name is found: the stand-in has no shader files to miss.</summary>
        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out var shader)) Shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static void EnableKeyword(string keyword) => GlobalKeywords.Add(keyword);

        public static void DisableKeyword(string keyword) => GlobalKeywords.Remove(keyword);

        public static bool IsKeywordEnabled(string keyword) => GlobalKeywords.Contains(keyword);

        public static void SetGlobalTexture(int nameID, Texture value) => GlobalValues[nameID] = value;

        public static void SetGlobalVector(int nameID, Vector4 value) => GlobalValues[nameID] = value;
    }

    /// <summary>Partial so that the rendering stand-in can add the members that take its types (SetBuffer).</summary>
    public partial class Material : Object
    {
        private Dictionary<int, object> _values = new Dictionary<int, object>();
        private HashSet<string> _keywords = new HashSet<string>();
        // Object.Instantiate copies an asset member by member; the copy notices that it does not
        // own the property bag yet and takes its own before the first access.
        private object _owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            _owner = this;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            _values = new Dictionary<int, object>(source.Values);
            _keywords = new HashSet<string>(source.Keywords);
            _owner = this;
        }

        private Dictionary<int, object> Values
        {
            get
            {
                TakeOwnership();
                return _values;
            }
        }

        private HashSet<string> Keywords
        {
            get
            {
                TakeOwnership();
                return _keywords;
            }
        }

        private void TakeOwnership()
        {
            if (ReferenceEquals(_owner, this)) return;
            _values = new Dictionary<int, object>(_values);
            _keywords = new HashSet<string>(_keywords);
            _owner = this;
        }

        public Shader shader { get; set; }

        /// <summary>
        /// This reads -1 until a queue is set; Unity's getter then gives the shader's own queue,
        /// such as 2000, instead of -1.
        /// </summary>
        public int renderQueue { get; set; } = -1;

        public string[] shaderKeywords
        {
            get => new List<string>(Keywords).ToArray();
            set
            {
                Keywords.Clear();
                Keywords.UnionWith(value);
            }
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset("_MainTex");
            set => SetTextureOffset("_MainTex", value);
        }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale("_MainTex");
            set => SetTextureScale("_MainTex", value);
        }

        public void EnableKeyword(string keyword) => Keywords.Add(keyword);

        public void DisableKeyword(string keyword) => Keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => Keywords.Contains(keyword);

        private T Get<T>(int id) => Values.TryGetValue(id, out var v) && v is T t ? t : default;

        /// <summary>Keeps any property value by id; for the partial parts of this class.</summary>
        internal void SetValue(int nameID, object value) => Values[nameID] = value;

        internal object GetValue(int nameID) => Values.TryGetValue(nameID, out var v) ? v : null;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;

        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) => Values[nameID] = (float)value;
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Values[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get<Color>(nameID);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Values[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Values[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);

        // A texture's scale and offset are kept as (scale.x, scale.y, offset.x, offset.y) under
        // the negated id, which no property id uses.
        private Vector4 GetTextureST(int nameID) => Values.TryGetValue(-nameID, out var v) ? (Vector4)v : new Vector4(1f, 1f, 0f, 0f);

        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value)
        {
            var st = GetTextureST(nameID);
            Values[-nameID] = new Vector4(value.x, value.y, st.z, st.w);
        }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID)
        {
            var st = GetTextureST(nameID);
            return new Vector2(st.x, st.y);
        }

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value)
        {
            var st = GetTextureST(nameID);
            Values[-nameID] = new Vector4(st.x, st.y, value.x, value.y);
        }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID)
        {
            var st = GetTextureST(nameID);
            return new Vector2(st.z, st.w);
        }

        /// <summary>Floats and colours go from start to end by t; other values are taken from the nearer one.</summary>
        public void Lerp(Material start, Material end, float t)
        {
            var startValues = start.Values;
            foreach (var pair in end.Values)
            {
                startValues.TryGetValue(pair.Key, out var from);
                if (pair.Value is float f && from is float sf) Values[pair.Key] = Mathf.Lerp(sf, f, t);
                else if (pair.Value is Color c && from is Color sc) Values[pair.Key] = Color.Lerp(sc, c, t);
                else Values[pair.Key] = t < 0.5f && from != null ? from : pair.Value;
            }
        }
    }
}
