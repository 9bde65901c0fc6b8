// Stand-in for Unity Vector Graphics' SVGImage: a UI graphic holding a (vector) sprite and
// preserveAspect. Its mesh is the rectangle, narrowed to the sprite's aspect when preserveAspect is on.
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VectorGraphics
{
    public class SVGImage : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private bool m_PreserveAspect;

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

        public override Texture mainTexture => m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : s_WhiteTexture;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            if (m_PreserveAspect && m_Sprite != null && m_Sprite.rect.height > 0 && r.height > 0)
            {
                var spriteRatio = m_Sprite.rect.width / m_Sprite.rect.height;
                if (spriteRatio > r.width / r.height)
                {
                    var h = r.width / spriteRatio;
                    r = new Rect(r.x, r.y + (r.height - h) * 0.5f, r.width, h);
                }
                else
                {
                    var w = r.height * spriteRatio;
                    r = new Rect(r.x + (r.width - w) * 0.5f, r.y, w, r.height);
                }
            }
            // The mesh is always one quad with UVs over the whole texture, whereas the package's
            // SVGImage builds it from the sprite's own vertices and triangles.
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }
}
