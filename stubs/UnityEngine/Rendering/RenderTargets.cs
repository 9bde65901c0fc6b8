// Stand-in for Unity's RenderTargetIdentifier (names a render target: a built-in one, a shader
// property id or a texture) and RenderTextureDescriptor (the settings of a render texture).
using System;

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        private readonly BuiltinRenderTextureType _type;
        private readonly int _nameID;
        private readonly Texture _texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            _type = type;
            _nameID = -1;
            _texture = null;
        }

        public RenderTargetIdentifier(int nameID)
        {
            _type = BuiltinRenderTextureType.PropertyName;
            _nameID = nameID;
            _texture = null;
        }

        public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name))
        {
        }

        public RenderTargetIdentifier(Texture tex)
        {
            // Any texture is tagged RenderTexture here. Unity gives BindableTexture for a texture
            // that is not a RenderTexture.
            _type = tex == null ? BuiltinRenderTextureType.None : BuiltinRenderTextureType.RenderTexture;
            _nameID = -1;
            _texture = tex;
        }

        public BuiltinRenderTextureType type => _type;

        public Texture texture => _texture;

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);

        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);

        public static implicit operator RenderTargetIdentifier(string name) => new RenderTargetIdentifier(name);

        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);

        /// <summary>
        /// Equality compares only the type, property id and texture. Unity's identifier also
        /// carries a mip level, cube face and depth slice, and those take part in its equality.
        /// </summary>
        public bool Equals(RenderTargetIdentifier other) =>
            _type == other._type && _nameID == other._nameID && ReferenceEquals(_texture, other._texture);

        public override bool Equals(object obj) => obj is RenderTargetIdentifier other && Equals(other);

        public override int GetHashCode() => ((int)_type * 397) ^ _nameID ^ (_texture?.GetHashCode() ?? 0);

        public static bool operator ==(RenderTargetIdentifier a, RenderTargetIdentifier b) => a.Equals(b);

        public static bool operator !=(RenderTargetIdentifier a, RenderTargetIdentifier b) => !a.Equals(b);

        public override string ToString() => _texture != null ? $"Texture {_texture.name}" : _type == BuiltinRenderTextureType.PropertyName ? $"NameID {_nameID}" : _type.ToString();
    }
}

namespace UnityEngine
{
    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) : this(width, height, 0)
        {
        }

        public RenderTextureDescriptor(int width, int height, int depthBufferBits)
        {
            this = default;
            this.width = width;
            this.height = height;
            this.depthBufferBits = depthBufferBits;
            msaaSamples = 1;
            dimension = Rendering.TextureDimension.Tex2D;
            autoGenerateMips = true;
        }

        public int width { get; set; }
        public int height { get; set; }
        public int msaaSamples { get; set; }
        public int depthBufferBits { get; set; }
        public Rendering.TextureDimension dimension { get; set; }
        public bool sRGB { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
    }
}
