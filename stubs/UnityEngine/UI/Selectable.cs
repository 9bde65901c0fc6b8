// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and Slider: components
// holding their value, whose events fire when the value changes (or, for a Button, when it is
// clicked). The host clicks a button with onClick.Invoke() or by sending OnPointerClick; a toggle
// turns with isOn or OnPointerClick. Nothing is drawn; transitions are not animated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation,
        }

        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private bool m_Interactable = true;

        public Transition transition
        {
            get => m_Transition;
            set => m_Transition = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>Whether this and every CanvasGroup above it (up to one that ignores its parents) allow interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var groups = t.GetComponents<CanvasGroup>();
                foreach (var group in groups)
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        /// <summary>Makes this the selected object; without an EventSystem in the scene it is told it was selected directly.</summary>
        public virtual void Select()
        {
            var system = EventSystem.current;
            // Without an EventSystem this stub calls OnSelect on itself, whereas Unity's Select
            // simply returns and nothing is told it was selected.
            if (system == null)
            {
                OnSelect(new BaseEventData(null));
                return;
            }
            if (system.alreadySelecting) return;
            system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Unity's version also skips selecting when the navigation mode is None and records
            // the pressed state for its transition, while this stub has no navigation and keeps no
            // pointer state.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// This handler is empty here, as are the enter, exit, select and deselect handlers below,
        /// whereas in Unity they track pointer-inside, pressed and selected state and run the state
        /// transition.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        /// <summary>
        /// Unity's OnSubmit also shows the pressed state briefly after invoking onClick, while here
        /// submitting only presses.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                SetToggleGroup(value, true);
                PlayEffect();
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // In an active group, turning on turns the others off, and the last one on stays on
            // unless the group allows all off.
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            PlayEffect();
            // When an active group forces this toggle back on, m_IsOn differs from the requested
            // value and this stub sends no onValueChanged, whereas Unity's Toggle still invokes
            // onValueChanged with the resulting true.
            if (sendCallback && m_IsOn == value) onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>Shows the check graphic when on (by its alpha), as the fade transition ends.</summary>
        private void PlayEffect()
        {
            if (graphic == null) return;
            graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect();
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        private void ValidateToggleIsInGroup(Toggle toggle)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
        }

        /// <summary>Turns every other toggle of the group off, because this one turned on.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            ValidateToggleIsInGroup(toggle);
            foreach (var other in m_Toggles.ToList())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        /// <summary>Without allowSwitchOff, one toggle stays on: the first one when none is.</summary>
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
            var active = ActiveToggles().ToList();
            if (active.Count > 1)
            {
                var first = GetFirstActiveToggle();
                foreach (var toggle in active)
                {
                    if (toggle == first) continue;
                    toggle.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);

        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);

        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
    }

    public class Slider : Selectable, IDragHandler
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom,
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect
        {
            get => m_FillRect;
            set => m_FillRect = value;
        }

        public RectTransform handleRect
        {
            get => m_HandleRect;
            set => m_HandleRect = value;
        }

        public Direction direction
        {
            get => m_Direction;
            set => m_Direction = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value) return;
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value) return;
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float ClampValue(float input)
        {
            var newValue = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) newValue = Mathf.Round(newValue);
            return newValue;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            var newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            // Here a change never moves fillRect or handleRect, whereas Unity's Slider updates
            // their anchors on every value change.
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        /// <summary>A drag sets the value from the pointer position across the slider's rect (in its local space).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Unity maps the pointer into the handle's or fill's container rect through the event
            // camera and keeps the offset from where the handle was grabbed, while this stub uses
            // the slider's own rect, no camera and no offset. A pointer down without a drag never
            // sets the value here, unlike Unity, where a press outside the handle jumps to that
            // point.
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left) return;
            var rt = (RectTransform)transform;
            var local = (Vector2)rt.InverseTransformPoint(eventData.position);
            var r = rt.rect;
            var horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            var t = horizontal
                ? (r.width > 0 ? (local.x - r.xMin) / r.width : 0)
                : (r.height > 0 ? (local.y - r.yMin) / r.height : 0);
            if (m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom) t = 1 - t;
            normalizedValue = Mathf.Clamp01(t);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
        }
    }
}
