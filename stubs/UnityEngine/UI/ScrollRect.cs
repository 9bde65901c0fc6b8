// Stand-in for UnityEngine.UI's ScrollRect: the scroll position is the content's place inside
// the viewport, computed from their rects as Unity does. Setting normalizedPosition (or one of
// its axes) moves the content and raises onValueChanged; each LateUpdate an elastic ScrollRect
// springs the content back inside its bounds over frames (a clamped one at once) and raises
// onValueChanged when the content moved since the last frame.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 _velocity;
        private bool _dragging;
        private Vector2 _prevPosition;
        private Bounds _prevContentBounds;
        private Bounds _prevViewBounds;
        private bool _hasPrev;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public MovementType movementType
        {
            get => m_MovementType;
            set => m_MovementType = value;
        }

        public float elasticity
        {
            get => m_Elasticity;
            set => m_Elasticity = value;
        }

        public bool inertia
        {
            get => m_Inertia;
            set => m_Inertia = value;
        }

        public float decelerationRate
        {
            get => m_DecelerationRate;
            set => m_DecelerationRate = value;
        }

        public float scrollSensitivity
        {
            get => m_ScrollSensitivity;
            set => m_ScrollSensitivity = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 velocity
        {
            get => _velocity;
            set => _velocity = value;
        }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        private Bounds ViewBounds
        {
            get
            {
                var r = ViewRect.rect;
                return new Bounds(r.center, new Vector3(r.width, r.height, 0));
            }
        }

        /// <summary>The content's rect in the viewport's local space.</summary>
        private Bounds ContentBounds
        {
            get
            {
                if (m_Content == null) return new Bounds();
                var corners = new Vector3[4];
                m_Content.GetWorldCorners(corners);
                var view = ViewRect;
                var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                foreach (var corner in corners)
                {
                    var p = view.InverseTransformPoint(corner);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                var bounds = new Bounds((min + max) * 0.5f, max - min);
                // As in Unity, a content smaller than the view is treated as the view's size, around its pivot.
                var viewSize = ViewBounds.size;
                var size = bounds.size;
                var center = bounds.center;
                var pivot = m_Content.pivot;
                for (var axis = 0; axis < 2; axis++)
                {
                    var excess = viewSize[axis] - size[axis];
                    if (excess <= 0) continue;
                    center[axis] -= excess * (pivot[axis] - 0.5f);
                    size[axis] += excess;
                }
                bounds.center = center;
                bounds.size = size;
                return bounds;
            }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        private float GetNormalizedPosition(int axis)
        {
            var content = ContentBounds;
            var view = ViewBounds;
            var contentSize = content.size[axis];
            var viewSize = view.size[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return view.min[axis] > content.min[axis] ? 1 : 0;
            return (view.min[axis] - content.min[axis]) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            var content = ContentBounds;
            var view = ViewBounds;
            var hiddenLength = content.size[axis] - view.size[axis];
            var contentMin = view.min[axis] - value * hiddenLength;
            var position = m_Content.anchoredPosition;
            var newPosition = position[axis] + contentMin - content.min[axis];
            if (Mathf.Abs(position[axis] - newPosition) <= 0.01f) return;
            position[axis] = newPosition;
            m_Content.anchoredPosition = position;
            _velocity[axis] = 0;
            NotifyIfMoved();
        }

        /// <summary>How far the content must move to be back inside its bounds (zero when it is).</summary>
        private Vector2 CalculateOffset()
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return offset;
            var content = ContentBounds;
            var view = ViewBounds;
            for (var axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                if (content.min[axis] > view.min[axis]) offset[axis] = view.min[axis] - content.min[axis];
                else if (content.max[axis] < view.max[axis]) offset[axis] = view.max[axis] - content.max[axis];
            }
            return offset;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            var deltaTime = Time.unscaledDeltaTime;
            var offset = CalculateOffset();
            if (!_dragging && (offset != Vector2.zero || _velocity != Vector2.zero))
            {
                var position = m_Content.anchoredPosition;
                for (var axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
                    {
                        var speed = _velocity[axis];
                        var smoothTime = m_Elasticity;
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, smoothTime, Mathf.Infinity, deltaTime);
                        if (Mathf.Abs(speed) < 1) speed = 0;
                        _velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        _velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(_velocity[axis]) < 1) _velocity[axis] = 0;
                        position[axis] += _velocity[axis] * deltaTime;
                    }
                    else
                    {
                        _velocity[axis] = 0;
                    }
                }
                // This adds the offset measured before this frame's move. Unity measures it again
                // for the moved position, so content that inertia just carried further out is
                // pulled fully back in the same frame.
                if (m_MovementType == MovementType.Clamped)
                {
                    position += offset;
                    _velocity = Vector2.zero;
                }
                m_Content.anchoredPosition = position;
            }
            NotifyIfMoved();
        }

        /// <summary>
        /// This is called straight from the normalizedPosition setters and the drag and scroll
        /// handlers, so listeners run inside those calls. Unity raises onValueChanged only from
        /// LateUpdate, once per frame in which the content position or either bounds changed.
        /// </summary>
        private void NotifyIfMoved()
        {
            var position = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
            var contentBounds = ContentBounds;
            var viewBounds = ViewBounds;
            if (_hasPrev && position == _prevPosition && contentBounds == _prevContentBounds && viewBounds == _prevViewBounds) return;
            var first = !_hasPrev;
            _hasPrev = true;
            _prevPosition = position;
            _prevContentBounds = contentBounds;
            _prevViewBounds = viewBounds;
            if (!first) m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            _dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _dragging = false;
        }

        /// <summary>A drag moves the content by the pointer's delta on the enabled axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // The pointer's screen delta is added as is, with no conversion into local space and
            // no damping or clamping past the bounds. Unity converts the pointer position into
            // local coordinates, rubber-bands an Elastic overshoot and clamps a Clamped one during
            // the drag. It also derives velocity in LateUpdate, smoothed over frames, rather than
            // setting it from one event.
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            var delta = eventData.delta;
            if (!m_Horizontal) delta.x = 0;
            if (!m_Vertical) delta.y = 0;
            m_Content.anchoredPosition += delta;
            if (Time.unscaledDeltaTime > 0) _velocity = delta / Time.unscaledDeltaTime;
            NotifyIfMoved();
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
            if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
            if (!m_Horizontal) delta.x = 0;
            if (!m_Vertical) delta.y = 0;
            // Content of a Clamped ScrollRect is not held inside its bounds here and can stay
            // outside until the next LateUpdate, while Unity clamps it within the scroll handler.
            m_Content.anchoredPosition += delta * m_ScrollSensitivity;
            NotifyIfMoved();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _hasPrev = false;
            NotifyIfMoved();
        }
    }
}
