// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer: holders of the settings the game
// sets and reads. Nothing is drawn. CanvasGroup's alpha is what DOFade tweens.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public RenderMode renderMode
        {
            get => m_RenderMode;
            set => m_RenderMode = value;
        }

        public Camera worldCamera
        {
            get => m_Camera;
            set => m_Camera = value;
        }

        public float planeDistance
        {
            get => m_PlaneDistance;
            set => m_PlaneDistance = value;
        }

        public bool pixelPerfect
        {
            get => m_PixelPerfect;
            set => m_PixelPerfect = value;
        }

        public bool overrideSorting
        {
            get => m_OverrideSorting;
            set => m_OverrideSorting = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        public int sortingLayerID
        {
            get => m_SortingLayerID;
            set => m_SortingLayerID = value;
        }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value;
        }

        public float referencePixelsPerUnit
        {
            get => m_ReferencePixelsPerUnit;
            set => m_ReferencePixelsPerUnit = value;
        }

        public bool isRootCanvas
        {
            get
            {
                var parent = transform.parent;
                return parent == null || parent.GetComponentInParent<Canvas>() == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }

        public bool ignoreParentGroups
        {
            get => m_IgnoreParentGroups;
            set => m_IgnoreParentGroups = value;
        }
    }

    /// <summary>Holds what a Graphic last gave it to draw: color, alpha, material, texture and mesh vertex count.</summary>
    public sealed class CanvasRenderer : Component
    {
        private Color _color = Color.white;
        private Material _material;
        private Texture _texture;

        public bool cull { get; set; }

        /// <summary>
        /// Always -1 in this stub, whereas Unity gives the renderer's depth in its canvas's draw
        /// order, with -1 only before it has been batched.
        /// </summary>
        public int absoluteDepth => -1;

        /// <summary>The host's part: the mesh the graphic last built (positions and triangle indices).</summary>
        public Vector3[] vertices { get; private set; } = new Vector3[0];

        /// <summary>The host's part: see vertices.</summary>
        public int[] triangles { get; private set; } = new int[0];

        internal void SetGeometry(UI.VertexHelper vh)
        {
            vertices = vh.Positions.ToArray();
            triangles = vh.Indices.ToArray();
        }

        public void SetColor(Color color) => _color = color;

        public Color GetColor() => _color;

        public void SetAlpha(float alpha) => _color.a = alpha;

        public void SetMaterial(Material material, Texture texture)
        {
            _material = material;
            _texture = texture;
        }

        /// <summary>
        /// The index is ignored and only one material is kept here, unlike Unity, which stores the
        /// material in that slot of up to materialCount slots.
        /// </summary>
        public void SetMaterial(Material material, int index) => _material = material;

        public void SetTexture(Texture texture) => _texture = texture;

        public Texture GetTexture() => _texture;

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            _texture = null;
        }
    }
}
