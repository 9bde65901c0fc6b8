// Stand-in for UnityEngine.UI's layout parts the game uses: AspectRatioFitter (sizes its
// RectTransform to the aspect ratio when the ratio or mode is set, and when enabled),
// LayoutElement (a holder of layout sizes) and LayoutRebuilder (layout is not computed, so a
// rebuild does nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent,
        }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1f;

        public AspectMode aspectMode
        {
            get => m_AspectMode;
            set
            {
                if (m_AspectMode == value) return;
                m_AspectMode = value;
                SetDirty();
            }
        }

        public float aspectRatio
        {
            get => m_AspectRatio;
            set
            {
                if (m_AspectRatio == value) return;
                m_AspectRatio = value;
                SetDirty();
            }
        }

        private RectTransform OwnRect => (RectTransform)transform;

        protected void SetDirty()
        {
            if (!IsActive() || m_AspectRatio <= 0 || float.IsNaN(m_AspectRatio) || float.IsInfinity(m_AspectRatio)) return;
            var rt = OwnRect;
            var size = rt.sizeDelta;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.x / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.y * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    if (!(rt.parent is RectTransform parent)) break;
                    var parentSize = parent.rect.size;
                    var fitByHeight = parentSize.y * m_AspectRatio < parentSize.x;
                    if (m_AspectMode == AspectMode.EnvelopeParent) fitByHeight = !fitByHeight;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = fitByHeight
                        ? new Vector2(parentSize.y * m_AspectRatio, parentSize.y)
                        : new Vector2(parentSize.x, parentSize.x / m_AspectRatio);
                    break;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged() => SetDirty();

        public bool IsAspectModeValid() => m_AspectMode != AspectMode.FitInParent && m_AspectMode != AspectMode.EnvelopeParent || transform.parent is RectTransform;
    }

    [RequireComponent(typeof(RectTransform))]
    [ExecuteAlways]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1;
        [SerializeField] private float m_MinHeight = -1;
        [SerializeField] private float m_PreferredWidth = -1;
        [SerializeField] private float m_PreferredHeight = -1;
        [SerializeField] private float m_FlexibleWidth = -1;
        [SerializeField] private float m_FlexibleHeight = -1;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => m_IgnoreLayout = value;
        }

        public virtual float minWidth
        {
            get => m_MinWidth;
            set => m_MinWidth = value;
        }

        public virtual float minHeight
        {
            get => m_MinHeight;
            set => m_MinHeight = value;
        }

        public virtual float preferredWidth
        {
            get => m_PreferredWidth;
            set => m_PreferredWidth = value;
        }

        public virtual float preferredHeight
        {
            get => m_PreferredHeight;
            set => m_PreferredHeight = value;
        }

        public virtual float flexibleWidth
        {
            get => m_FlexibleWidth;
            set => m_FlexibleWidth = value;
        }

        public virtual float flexibleHeight
        {
            get => m_FlexibleHeight;
            set => m_FlexibleHeight = value;
        }

        public virtual int layoutPriority
        {
            get => m_LayoutPriority;
            set => m_LayoutPriority = value;
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }
}
