// Stand-in for UnityEngine.UI's layout parts the game uses: AspectRatioFitter (sizes its
// RectTransform to the aspect ratio when the ratio or mode is set, and when enabled) and
// LayoutRebuilder (layout is not computed, so a rebuild does nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }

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
            // sizeDelta stands in for the rect's size, which is right only when the anchors meet
            // at one point. Unity reads rect.width or rect.height instead, and for the two parent
            // modes it first stretches the anchors over the parent, which this code never does.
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
    }
}
