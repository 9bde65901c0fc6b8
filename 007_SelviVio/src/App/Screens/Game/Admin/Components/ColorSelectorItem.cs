/*
 * RGBA colour picker in which four sliders each drive one channel of _currentColor. A slider
 * change updates that channel, its two-decimal label and the preview image, then raises
 * OnValueChanged. Setting Color stores the whole colour and pushes each channel into its slider,
 * so the slider handlers refresh labels, preview and event. Awake subscribes before assigning the
 * default so the initial white goes through the same path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public class ColorSelectorItem : MonoBehaviour
    {
        [SerializeField]
        private Image _result;

        [SerializeField]
        private Slider _sliderRed;

        [SerializeField]
        private Text _textRed;

        [SerializeField]
        private Slider _sliderGreen;

        [SerializeField]
        private Text _textGreen;

        [SerializeField]
        private Slider _sliderBlue;

        [SerializeField]
        private Text _textBlue;

        [SerializeField]
        private Slider _sliderAlpha;

        [SerializeField]
        private Text _textAlpha;

        /// <summary>
        /// Initial colour assigned in Awake.
        /// </summary>
        private readonly Color defaultColor = Color.white;

        private Color _currentColor;

        /// <summary>
        /// Starts with an empty handler, so raising the event works with no subscribers.
        /// </summary>
        public event Action OnValueChanged = () => { };

        private void Awake()
        {
            _sliderRed.onValueChanged.AddListener(OnRedValueChanged);
            _sliderGreen.onValueChanged.AddListener(OnGreenValueChanged);
            _sliderBlue.onValueChanged.AddListener(OnBlueValueChanged);
            _sliderAlpha.onValueChanged.AddListener(OnAlphaValueChanged);
            Color = defaultColor;
        }

        private void OnDestroy()
        {
            _sliderRed.onValueChanged.RemoveListener(OnRedValueChanged);
            _sliderGreen.onValueChanged.RemoveListener(OnGreenValueChanged);
            _sliderBlue.onValueChanged.RemoveListener(OnBlueValueChanged);
            _sliderAlpha.onValueChanged.RemoveListener(OnAlphaValueChanged);
        }

        private void OnRedValueChanged(float newValue)
        {
            // Only the red channel changes; for example, 0.61 shows as "0.61".
            _currentColor.r = newValue;
            _textRed.text = newValue.ToString("0.00");
            UpdateColorView();
            OnValueChanged?.Invoke();
        }

        private void OnGreenValueChanged(float newValue)
        {
            // Same flow as red, for the green channel.
            _currentColor.g = newValue;
            _textGreen.text = newValue.ToString("0.00");
            UpdateColorView();
            OnValueChanged?.Invoke();
        }

        private void OnBlueValueChanged(float newValue)
        {
            // Same flow as red, for the blue channel.
            _currentColor.b = newValue;
            _textBlue.text = newValue.ToString("0.00");
            UpdateColorView();
            OnValueChanged?.Invoke();
        }

        private void OnAlphaValueChanged(float newValue)
        {
            // Same flow as red, for the alpha channel, which GetData in ChromakeySettingsItem also
            // passes on.
            _currentColor.a = newValue;
            _textAlpha.text = newValue.ToString("0.00");
            UpdateColorView();
            OnValueChanged?.Invoke();
        }

        public Color Color
        {
            get => _currentColor;
            set
            {
                _currentColor = value;
                // по текущему цвету делаем все остальное
                _sliderRed.value = _currentColor.r;
                _sliderGreen.value = _currentColor.g;
                _sliderBlue.value = _currentColor.b;
                _sliderAlpha.value = _currentColor.a;
            }
        }

        /// <summary>
        /// Update result color view
        /// </summary>
        private void UpdateColorView()
        {
            _result.color = _currentColor;
        }
    }
}
