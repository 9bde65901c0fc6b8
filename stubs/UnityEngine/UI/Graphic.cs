// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic: the base of every drawn UI element.
// It keeps color, material and raycastTarget; a change marks it dirty and, before the frame's
// end, it is rebuilt: OnPopulateMesh fills a VertexHelper and
// the result goes to its CanvasRenderer. Nothing is drawn. Subclasses (the game's own graphics)
// override OnPopulateMesh to build their mesh.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5,
    }

    public interface ICanvasElement
    {
        Transform transform { get; }

        void Rebuild(CanvasUpdate executing);

        bool IsDestroyed();
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        private static Material s_DefaultUI;
        private static readonly VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Vector4 m_RaycastPadding;

        [NonSerialized] private CanvasRenderer m_CanvasRenderer;
        [NonSerialized] private bool m_VertsDirty;
        [NonSerialized] private bool m_MaterialDirty;

        protected static Material defaultGraphicMaterialInternal => defaultGraphicMaterial;

        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

        protected static Texture2D s_WhiteTexture => Texture2D.whiteTexture;

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color.Equals(value)) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public Vector4 raycastPadding
        {
            get => m_RaycastPadding;
            set => m_RaycastPadding = value;
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        /// <summary>The material after every IMaterialModifier on the object has changed it.</summary>
        public virtual Material materialForRendering
        {
            get
            {
                var result = material;
                foreach (var modifier in GetComponents<IMaterialModifier>())
                    result = modifier.GetModifiedMaterial(result);
                return result;
            }
        }

        public virtual Texture mainTexture => s_WhiteTexture;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (transform is RectTransform rect) return rect;
                return gameObject.AddComponent<RectTransform>();
            }
        }

        public Canvas canvas => GetComponentInParent<Canvas>();

        public int depth => canvasRenderer.absoluteDepth;

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            // Unlike Unity, which skips the rebuild while canvasRenderer.cull is set, this stub
            // rebuilds a culled graphic too.
            if (update != CanvasUpdate.PreRender || this == null) return;
            if (m_VertsDirty)
            {
                UpdateGeometry();
                m_VertsDirty = false;
            }
            if (m_MaterialDirty)
            {
                UpdateMaterial();
                m_MaterialDirty = false;
            }
        }

        /// <summary>Builds the mesh: OnPopulateMesh, then every IMeshModifier on the object.</summary>
        protected virtual void UpdateGeometry()
        {
            var vh = s_VertexHelper;
            vh.Clear();
            var rect = rectTransform.rect;
            if (rect.width >= 0 && rect.height >= 0) OnPopulateMesh(vh);
            else vh.Clear();
            foreach (var modifier in GetComponents<IMeshModifier>())
                modifier.ModifyMesh(vh);
            canvasRenderer.SetGeometry(vh);
            vh.Clear();
        }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive()) return;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        /// <summary>The default mesh: one quad over the rectangle in the graphic's color.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Always the raw rect here, whereas Unity pixel-adjusts it when the canvas is pixelPerfect
        /// and not in world space.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        /// <summary>Whether a pointer at a screen point hits this graphic; the stand-in has no layout on screen, so any active raycast target is hit.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && raycastTarget;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            if (m_CanvasRenderer != null) m_CanvasRenderer.Clear();
            // Unity also marks the layout for rebuild here so layout groups drop the disabled
            // graphic; this stub does not.
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            // Only the mesh is marked here, whereas Unity also marks the layout dirty unless a
            // layout rebuild is running.
            if (gameObject.activeInHierarchy) SetVerticesDirty();
        }

        protected override void OnDidApplyAnimationProperties() => SetAllDirty();

        protected override void OnValidate()
        {
            base.OnValidate();
            SetAllDirty();
        }
    }

    public abstract class MaskableGraphic : Graphic, IClippable
    {
        [Serializable]
        public class CullStateChangedEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_Maskable = true;
        [SerializeField] private CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();

        public CullStateChangedEvent onCullStateChanged
        {
            get => m_OnCullStateChanged;
            set => m_OnCullStateChanged = value;
        }

        public bool maskable
        {
            get => m_Maskable;
            set
            {
                if (m_Maskable == value) return;
                m_Maskable = value;
                SetMaterialDirty();
            }
        }

        public virtual void Cull(Rect clipRect, bool validRect)
        {
            // clipRect is ignored, so culling follows validRect alone, while Unity also culls when
            // clipRect does not overlap the graphic's rect.
            var cull = !validRect;
            if (canvasRenderer.cull == cull) return;
            canvasRenderer.cull = cull;
            m_OnCullStateChanged.Invoke(cull);
        }
    }

    public interface IClippable
    {
        GameObject gameObject { get; }

        RectTransform rectTransform { get; }

        void Cull(Rect clipRect, bool validRect);
    }

    /// <summary>Graphics waiting for a rebuild; they are rebuilt at the end of each frame by a hidden
    /// object, as Unity does before rendering.</summary>
    public class CanvasUpdateRegistry
    {
        private static readonly List<ICanvasElement> GraphicQueue = new List<ICanvasElement>();
        private static CanvasUpdateDriver _driver;
        private static bool _updating;

        public static CanvasUpdateRegistry instance { get; } = new CanvasUpdateRegistry();

        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (element == null) return false;
            EnsureDriver();
            // Unity refuses registration during a graphic update and logs an error; here a graphic
            // dirtied inside Rebuild joins the emptied queue and is rebuilt on the next
            // PerformUpdate.
            if (GraphicQueue.Contains(element)) return false;
            GraphicQueue.Add(element);
            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element) =>
            TryRegisterCanvasElementForGraphicRebuild(element);

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            // During PerformUpdate the call is ignored without a message, where Unity logs an
            // error.
            if (!_updating) GraphicQueue.Remove(element);
        }

        internal static void PerformUpdate()
        {
            if (_updating) return;
            _updating = true;
            try
            {
                var queue = GraphicQueue.ToArray();
                GraphicQueue.Clear();
                foreach (var element in queue)
                {
                    if (element == null || element.IsDestroyed()) continue;
                    try
                    {
                        // Only PreRender is passed here, whereas Unity also runs a LatePreRender
                        // pass over the queue and runs its layout passes before both.
                        element.Rebuild(CanvasUpdate.PreRender);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private static void EnsureDriver()
        {
            // Not while a scene or clone is being built: the graphics enabled afterwards ask again.
            if (_driver != null || Lifecycle.IsSuspended) return;
            var go = new GameObject("[CanvasUpdateRegistry]");
            Object.DontDestroyOnLoad(go);
            _driver = go.AddComponent<CanvasUpdateDriver>();
        }

        /// <summary>Rebuilds the waiting graphics once a frame, after every LateUpdate has run.</summary>
        internal sealed class CanvasUpdateDriver : MonoBehaviour
        {
            private void LateUpdate() => PerformUpdate();
        }
    }
}
