// Stand-in for TextMesh Pro's TMP_InputField: holds the text; setting a different text raises
// onValueChanged (cut to characterLimit). Focusing (Select, ActivateInputField, a click) raises
// onSelect; losing focus (DeactivateInputField, deselect) raises onEndEdit and onDeselect; a
// submit raises onSubmit and ends the edit. The label shows the text (asterisks for a password)
// and the placeholder shows when it is empty. The host types by setting text.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISubmitHandler, IPointerClickHandler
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

        public enum CharacterValidation
        {
            None,
            Digit,
            Integer,
            Decimal,
            Alphanumeric,
            Name,
            Regex,
            EmailAddress,
            CustomValidator,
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

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private InputType m_InputType = InputType.Standard;
        [SerializeField] private char m_AsteriskChar = '*';
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] private bool m_HideMobileInput;
        [SerializeField] private bool m_HideSoftKeyboard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_GlobalPointSize = 14;
        [SerializeField] private bool m_OnFocusSelectAll = true;
        [SerializeField] private bool m_ResetOnDeActivation = true;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private int _caret;
        private int _anchor;
        private bool _focused;

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public RectTransform textViewport
        {
            get => m_TextViewport;
            set => m_TextViewport = value;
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

        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value ??= string.Empty;
            value = value.Replace("\0", string.Empty);
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            _caret = Mathf.Clamp(_caret, 0, m_Text.Length);
            _anchor = Mathf.Clamp(_anchor, 0, m_Text.Length);
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        public bool readOnly
        {
            get => m_ReadOnly;
            set => m_ReadOnly = value;
        }

        public bool richText
        {
            get => m_RichText;
            set
            {
                m_RichText = value;
                if (m_TextComponent != null) m_TextComponent.richText = value;
            }
        }

        /// <summary>
        /// Only the text component gets the new size in this stub. TMP also applies the size to a
        /// placeholder that is a TMP_Text.
        /// </summary>
        public float pointSize
        {
            get => m_GlobalPointSize;
            set
            {
                m_GlobalPointSize = Math.Max(0, value);
                if (m_TextComponent != null) m_TextComponent.fontSize = m_GlobalPointSize;
            }
        }

        public bool shouldHideMobileInput
        {
            get => m_HideMobileInput;
            set => m_HideMobileInput = value;
        }

        public bool shouldHideSoftKeyboard
        {
            get => m_HideSoftKeyboard;
            set => m_HideSoftKeyboard = value;
        }

        public bool onFocusSelectAll
        {
            get => m_OnFocusSelectAll;
            set => m_OnFocusSelectAll = value;
        }

        public bool resetOnDeActivation
        {
            get => m_ResetOnDeActivation;
            set => m_ResetOnDeActivation = value;
        }

        /// <summary>The most characters the text may have (0: no limit); a longer text set later is cut.</summary>
        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = Math.Max(0, value);
        }

        /// <summary>Sets the input type, validation and line type that go with the content type, as TMP does.</summary>
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Standard:
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                    case ContentType.Autocorrected:
                        m_InputType = InputType.AutoCorrect;
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                    case ContentType.IntegerNumber:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.Integer;
                        break;
                    case ContentType.DecimalNumber:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.Decimal;
                        break;
                    case ContentType.Alphanumeric:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.Alphanumeric;
                        break;
                    case ContentType.Name:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.Name;
                        break;
                    case ContentType.EmailAddress:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Standard;
                        m_CharacterValidation = CharacterValidation.EmailAddress;
                        break;
                    case ContentType.Password:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Password;
                        m_CharacterValidation = CharacterValidation.None;
                        break;
                    case ContentType.Pin:
                        m_LineType = LineType.SingleLine;
                        m_InputType = InputType.Password;
                        m_CharacterValidation = CharacterValidation.Digit;
                        break;
                }
                UpdateLabel();
            }
        }

        public InputType inputType
        {
            get => m_InputType;
            set
            {
                m_InputType = value;
                m_ContentType = ContentType.Custom;
                UpdateLabel();
            }
        }

        /// <summary>
        /// In this stub, setting the line type leaves contentType unchanged. TMP instead switches
        /// contentType to Custom unless it is Standard or Autocorrected.
        /// </summary>
        public LineType lineType
        {
            get => m_LineType;
            set => m_LineType = value;
        }

        /// <summary>
        /// In this stub, setting the validation leaves contentType unchanged, and nothing checks
        /// the text against it. TMP switches contentType to Custom and validates each typed
        /// character.
        /// </summary>
        public CharacterValidation characterValidation
        {
            get => m_CharacterValidation;
            set => m_CharacterValidation = value;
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

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public SubmitEvent onSubmit
        {
            get => m_OnSubmit;
            set => m_OnSubmit = value;
        }

        public SelectionEvent onSelect
        {
            get => m_OnSelect;
            set => m_OnSelect = value;
        }

        public SelectionEvent onDeselect
        {
            get => m_OnDeselect;
            set => m_OnDeselect = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>The caret, as an index into the text (the stand-in's caret and string positions are the same).</summary>
        public int caretPosition
        {
            get => _caret;
            set
            {
                _caret = Mathf.Clamp(value, 0, m_Text.Length);
                _anchor = _caret;
            }
        }

        public int stringPosition
        {
            get => caretPosition;
            set => caretPosition = value;
        }

        public int selectionAnchorPosition
        {
            get => _anchor;
            set => _anchor = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public int selectionFocusPosition
        {
            get => _caret;
            set => _caret = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public void MoveTextEnd(bool shift)
        {
            _caret = m_Text.Length;
            if (!shift) _anchor = _caret;
        }

        /// <summary>Gives the field focus (raising onSelect the first time); with onFocusSelectAll the whole text is selected.</summary>
        public void ActivateInputField()
        {
            // This stub takes focus at once. TMP's ActivateInputField only marks the field, and
            // the field becomes focused on its next LateUpdate.
            if (!IsActive() || !IsInteractable() || _focused) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
                if (_focused) return;
            }
            _focused = true;
            if (m_OnFocusSelectAll)
            {
                _anchor = 0;
                _caret = m_Text.Length;
            }
            m_OnSelect.Invoke(m_Text);
        }

        /// <summary>Ends the edit: the field loses focus and onEndEdit is raised with the text.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!_focused) return;
            _focused = false;
            if (clearSelection || m_ResetOnDeActivation) _anchor = _caret;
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
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>Submit (Enter in a single-line field): onSubmit, then the edit ends.</summary>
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
