// Stand-in for TextMesh Pro's TMP_Dropdown: holds the option list and the chosen index. Setting
// a different value (clamped to the options; -1 allowed when there is a placeholder) raises
// onValueChanged; the caption shows the chosen option. The list is not shown; the host picks an
// option by setting value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            [SerializeField] private Color m_Color = Color.white;

            public OptionData()
            {
            }

            public OptionData(string text) => m_Text = text;

            public OptionData(Sprite image) => m_Image = image;

            public OptionData(string text, Sprite image, Color color)
            {
                m_Text = text;
                m_Image = image;
                m_Color = color;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }

            public Color color
            {
                get => m_Color;
                set => m_Color = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private TMP_Text m_ItemText;
        [SerializeField] private Image m_ItemImage;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] private float m_AlphaFadeSpeed = 0.15f;
        [SerializeField] private bool m_MultiSelect;

        public RectTransform template
        {
            get => m_Template;
            set => m_Template = value;
        }

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set
            {
                m_CaptionText = value;
                RefreshShownValue();
            }
        }

        public Image captionImage
        {
            get => m_CaptionImage;
            set
            {
                m_CaptionImage = value;
                RefreshShownValue();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                RefreshShownValue();
            }
        }

        public TMP_Text itemText
        {
            get => m_ItemText;
            set => m_ItemText = value;
        }

        public Image itemImage
        {
            get => m_ItemImage;
            set => m_ItemImage = value;
        }

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float alphaFadeSpeed
        {
            get => m_AlphaFadeSpeed;
            set => m_AlphaFadeSpeed = value;
        }

        public bool MultiSelect
        {
            get => m_MultiSelect;
            set => m_MultiSelect = value;
        }

        public int value
        {
            get => m_Value;
            set => SetValue(value);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        private void SetValue(int value, bool sendCallback = true)
        {
            if (value == m_Value || m_Options.Count == 0) return;
            // This clamps even when MultiSelect is on, where TextMesh Pro stores the value
            // unclamped as a mask. Also unlike TextMesh Pro, a value that clamps back to the
            // current index returns without raising onValueChanged: with 3 options at index 2,
            // setting 7 clamps to 2 and nothing is raised.
            var clamped = Mathf.Clamp(value, m_Placeholder != null ? -1 : 0, m_Options.Count - 1);
            if (clamped == m_Value) return;
            m_Value = clamped;
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            var data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (m_CaptionText != null) m_CaptionText.text = data?.text ?? string.Empty;
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data?.image;
                m_CaptionImage.color = data?.color ?? Color.white;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
            if (m_Placeholder != null) m_Placeholder.enabled = m_Options.Count == 0 || m_Value == -1;
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options) m_Options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var option in options) m_Options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = m_Placeholder != null ? -1 : 0;
            RefreshShownValue();
        }

        /// <summary>Showing the list is not simulated; the host picks an option by setting value.</summary>
        public void Show()
        {
        }

        /// <summary>
        /// This does nothing, as no list is ever built; TextMesh Pro's Hide fades out and destroys
        /// the shown list.
        /// </summary>
        public void Hide()
        {
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }
    }
}
