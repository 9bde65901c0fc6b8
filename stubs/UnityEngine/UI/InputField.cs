// Stand-in for UnityEngine.UI's InputField: holds the text; setting a different text raises
// onValueChanged (cut to characterLimit); focusing with ActivateInputField and losing focus
// (DeactivateInputField, deselect) raises onEndEdit, as a user's edit would. The label shows
// the text (as asterisks for a password), or the placeholder shows when it is empty.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom,
        }

        public enum InputType
        {
            Standard,
            AutoCorrect,
            Password,
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline,
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private bool m_HideMobileInput;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private bool m_ReadOnly;

        private int _caret;
        private int _selectAnchor;
        private bool _focused;

        public Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        /// <summary>
        /// Characters are not checked against contentType, and a single-line field keeps its
        /// newlines and tabs. Unity's setter strips those from single-line fields and runs each
        /// character through the content type's validation.
        /// </summary>
        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value ??= string.Empty;
            value = value.Replace("\0", string.Empty);
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            _caret = Mathf.Clamp(_caret, 0, m_Text.Length);
            _selectAnchor = Mathf.Clamp(_selectAnchor, 0, m_Text.Length);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        public bool readOnly
        {
            get => m_ReadOnly;
            set => m_ReadOnly = value;
        }

        public bool shouldHideMobileInput
        {
            get => m_HideMobileInput;
            set => m_HideMobileInput = value;
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = Math.Max(0, value);
        }

        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                m_InputType = value == ContentType.Password || value == ContentType.Pin ? InputType.Password
                    : value == ContentType.Autocorrected ? InputType.AutoCorrect : InputType.Standard;
                if (value != ContentType.Standard && value != ContentType.Autocorrected && value != ContentType.Custom)
                    m_LineType = LineType.SingleLine;
                UpdateLabel();
            }
        }

        public InputType inputType
        {
            get => m_InputType;
            // Unity's setter also switches contentType to Custom; this one leaves contentType as
            // it is and does not refresh the label. A change to Password therefore masks the shown
            // text only at the next UpdateLabel call.
            set => m_InputType = value;
        }

        public LineType lineType
        {
            get => m_LineType;
            set => m_LineType = value;
        }

        public char asteriskChar
        {
            get => m_AsteriskChar;
            set
            {
                m_AsteriskChar = value;
                UpdateLabel();
            }
        }

        public SubmitEvent onSubmit
        {
            get => m_OnSubmit;
            set => m_OnSubmit = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int caretPosition
        {
            get => _caret;
            set
            {
                _caret = Mathf.Clamp(value, 0, m_Text.Length);
                _selectAnchor = _caret;
            }
        }

        public int selectionAnchorPosition
        {
            get => _selectAnchor;
            set => _selectAnchor = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public int selectionFocusPosition
        {
            get => _caret;
            set => _caret = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public void MoveTextEnd(bool shift)
        {
            _caret = m_Text.Length;
            if (!shift) _selectAnchor = _caret;
        }

        /// <summary>
        /// Focus takes effect within this call, so onEndEdit can follow in the same frame. Unity
        /// only flags the field here and activates it in its next Update.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            _focused = true;
            _selectAnchor = 0;
            _caret = m_Text.Length;
        }

        public void DeactivateInputField()
        {
            if (!_focused) return;
            _focused = false;
            _selectAnchor = _caret;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>Submit (Enter on a single-line field): onSubmit, then the edit ends.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!_focused)
            {
                ActivateInputField();
                return;
            }
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        protected void UpdateLabel()
        {
            var empty = string.IsNullOrEmpty(m_Text);
            if (m_Placeholder != null) m_Placeholder.enabled = empty;
            if (m_TextComponent == null) return;
            m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Text ??= string.Empty;
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
