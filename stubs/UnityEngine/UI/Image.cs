// Stand-in for UnityEngine.UI's Image and RawImage: graphics holding a sprite or a texture and
// their display settings. An Image's mesh is its rectangle (a Filled image covers fillAmount of
// it); a RawImage's mesh is its rectangle with uvRect as texture coordinates.
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3,
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4,
        }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        [SerializeField] private bool m_UseSpriteMesh;
        [SerializeField] private float m_PixelsPerUnitMultiplier = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (ReferenceEquals(m_Sprite, value)) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => activeSprite;
            set
            {
                if (ReferenceEquals(m_OverrideSprite, value)) return;
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;

        public Type type
        {
            get => m_Type;
            set
            {
                if (m_Type == value) return;
                m_Type = value;
                SetVerticesDirty();
            }
        }

        public bool preserveAspect
        {
            get => m_PreserveAspect;
            set
            {
                if (m_PreserveAspect == value) return;
                m_PreserveAspect = value;
                SetVerticesDirty();
            }
        }

        public bool fillCenter
        {
            get => m_FillCenter;
            set
            {
                m_FillCenter = value;
                SetVerticesDirty();
            }
        }

        public FillMethod fillMethod
        {
            get => m_FillMethod;
            set
            {
                if (m_FillMethod == value) return;
                m_FillMethod = value;
                m_FillOrigin = 0;
                SetVerticesDirty();
            }
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                var clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped) return;
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }

        public bool fillClockwise
        {
            get => m_FillClockwise;
            set
            {
                m_FillClockwise = value;
                SetVerticesDirty();
            }
        }

        public int fillOrigin
        {
            get => m_FillOrigin;
            set
            {
                m_FillOrigin = value;
                SetVerticesDirty();
            }
        }

        public bool useSpriteMesh
        {
            get => m_UseSpriteMesh;
            set
            {
                m_UseSpriteMesh = value;
                SetVerticesDirty();
            }
        }

        public float pixelsPerUnitMultiplier
        {
            get => m_PixelsPerUnitMultiplier;
            set => m_PixelsPerUnitMultiplier = Mathf.Max(0.01f, value);
        }

        public override Texture mainTexture
        {
            get
            {
                var s = activeSprite;
                if (s != null && s.texture != null) return s.texture;
                if (material != null && material.mainTexture != null) return material.mainTexture;
                return s_WhiteTexture;
            }
        }

        /// <summary>The drawn rectangle: the whole rect, or the largest part with the sprite's aspect when preserveAspect is set.</summary>
        private Rect DrawingRect()
        {
            var r = GetPixelAdjustedRect();
            var s = activeSprite;
            // preserveAspect is honoured here for every image type, while Unity applies it only to
            // Simple and Filled images and ignores it for Sliced and Tiled ones.
            if (!m_PreserveAspect || s == null || s.rect.height <= 0 || r.height <= 0) return r;
            var spriteRatio = s.rect.width / s.rect.height;
            var rectRatio = r.width / r.height;
            var pivot = rectTransform.pivot;
            if (spriteRatio > rectRatio)
            {
                var h = r.width / spriteRatio;
                return new Rect(r.x, r.y + (r.height - h) * pivot.y, r.width, h);
            }
            var w = r.height * spriteRatio;
            return new Rect(r.x + (r.width - w) * pivot.x, r.y, w, r.height);
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = DrawingRect();
            // UVs start at the full 0 to 1 range, so a sprite packed into an atlas shows the whole
            // atlas texture, whereas Unity maps to the sprite's own UV rect. Sliced and Tiled
            // images also end up as this one plain quad, and useSpriteMesh and fillCenter change
            // nothing. Unity draws nine-slice, repeated or sprite-mesh geometry for these
            // settings.
            float u0 = 0, v0 = 0, u1 = 1, v1 = 1;
            if (m_Type == Type.Filled)
            {
                if (m_FillAmount <= 0f) return;
                // Horizontal and vertical fills shrink the quad; radial fills are drawn as a
                // full quad when more than nothing is filled (no wedge geometry).
                if (m_FillMethod == FillMethod.Horizontal)
                {
                    var w = r.width * m_FillAmount;
                    if (m_FillOrigin == 1) r = new Rect(r.xMax - w, r.y, w, r.height);
                    else r = new Rect(r.x, r.y, w, r.height);
                    if (m_FillOrigin == 1) u0 = 1 - m_FillAmount;
                    else u1 = m_FillAmount;
                }
                else if (m_FillMethod == FillMethod.Vertical)
                {
                    var h = r.height * m_FillAmount;
                    if (m_FillOrigin == 1) r = new Rect(r.x, r.yMax - h, r.width, h);
                    else r = new Rect(r.x, r.y, r.width, h);
                    if (m_FillOrigin == 1) v0 = 1 - m_FillAmount;
                    else v1 = m_FillAmount;
                }
            }
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(u0, v0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(u0, v1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(u1, v1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(u1, v0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (ReferenceEquals(m_Texture, value)) return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set
            {
                if (m_UVRect == value) return;
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                if (material != null && material.mainTexture != null) return material.mainTexture;
                return s_WhiteTexture;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            var uv = m_UVRect;
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(uv.xMin, uv.yMin));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(uv.xMin, uv.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(uv.xMax, uv.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(uv.xMax, uv.yMin));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }
}
