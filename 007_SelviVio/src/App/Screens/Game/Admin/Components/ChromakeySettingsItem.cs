/*
 * Admin panel that edits the chromakey shader settings of one video item and converts them to and
 * from ChromakeyShaderData. Awake wires the use-chromakey toggle, hooks each slider to a formatted
 * label, fills the transition dropdown from the enum names and loads default values. GetData reads
 * the controls back: the colour comes from the ColorSelectorItem, offsets are parsed from text
 * with the invariant culture, slider values are used directly, and the transition is parsed back
 * from the selected dropdown label. SetData writes the same fields the other way and selects the
 * dropdown entry by enum name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelviVio.App.Modules.World.Model.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public class ChromakeySettingsItem : MonoBehaviour
    {
        /// <summary>
        /// Height given to the video item while chromakey is off; _chromakeyHeight is used while it
        /// is on.
        /// </summary>
        [SerializeField]
        private float _normalHeight = 256.0f;

        [SerializeField]
        private float _chromakeyHeight;

        [SerializeField]
        private Toggle _toggleUseChromakey;

        [SerializeField]
        private RectTransform _videoItem;

        /// <summary>
        /// Layout root rebuilt right after the height change, so the scroll content takes the new
        /// size in the same frame.
        /// </summary>
        [SerializeField]
        private RectTransform _scrollRectTransfrom;

        /// <summary>
        /// Parent of the detailed chromakey controls, active only while the toggle is on.
        /// </summary>
        [SerializeField]
        private GameObject _disablingElementsParent;

        [SerializeField]
        private Button _buttonChromakeyTest;

        [SerializeField]
        private ColorSelectorItem _colorSelectorItem;

        /// <summary>
        /// Offsets are entered as free text and parsed with the invariant culture in GetData; text
        /// that fails to parse becomes 0.
        /// </summary>
        [SerializeField]
        private InputField _inputFieldOffsetX;

        [SerializeField]
        private InputField _inputFieldOffsetY;

        [SerializeField]
        private InputField _inputFieldOffsetZ;

        [Header("Max Deviation")]
        [SerializeField]
        private Text _textHue;

        [SerializeField]
        private Slider _sliderHue;

        [SerializeField]
        private Text _textSaturation;

        [SerializeField]
        private Slider _sliderSaturation;

        [SerializeField]
        private Text _textValue;

        [SerializeField]
        private Slider _sliderValue;

        [Header("Distance Factor")]
        [SerializeField]
        private Text _textOffset;

        [SerializeField]
        private Slider _sliderOffset;

        [SerializeField]
        private Text _textScale;

        [SerializeField]
        private Slider _sliderScale;

        [SerializeField]
        private Dropdown _dropdownTransition;

        [Header("Frame")]
        [SerializeField]
        private Text _textLeftOffset;

        [SerializeField]
        private Slider _sliderLeftOffset;

        [SerializeField]
        private Text _textRightOffset;

        [SerializeField]
        private Slider _sliderRightOffset;

        [SerializeField]
        private Text _textBottomOffset;

        [SerializeField]
        private Slider _sliderBottomOffset;

        [SerializeField]
        private Text _textTopOffset;

        [SerializeField]
        private Slider _sliderTopOffset;

        [Header("Default")]
        [SerializeField]
        private Material _defaultChromakeyMaterial;

        /// <summary>
        /// The integer values are what GetData sends as DistanceFactorTransition, and the member
        /// names are the dropdown labels. Renaming a member therefore changes both what is shown
        /// and what GetData can parse back. The dropdown lists the members in ascending value
        /// order, from OutQuart (3) to InQuart (48).
        /// </summary>
        private enum DistanceFactorTransition
        {
            OutQuart = 3,
            OutCubic = 4,
            OutQuad = 6,
            Linear = 12,
            InQuad = 24,
            InCubic = 36,
            InQuart = 48
        }

        /// <summary>
        /// Each label shows its slider value with two decimals, for example 0.2 on the hue slider
        /// gives "Hue\n(0.20):".
        /// </summary>
        private const string formattedTextHue = "Hue\n({0:0.00}):";
        private const string formattedTextSaturation = "Satur.\n({0:0.00}):";
        private const string formattedTextValue = "Value\n({0:0.00}):";
        private const string formattedTextOffset = "Offset\n({0:0.00}):";
        private const string formattedTextScale = "Scale\n({0:0.00}):";
        private const string formattedTextLeftOffset = "Left\n({0:0.00}):";
        private const string formattedTextRightOffset = "Right\n({0:0.00}):";
        private const string formattedTextBottomOffset = "Bottom\n({0:0.00}):";
        private const string formattedTextTopOffset = "Top\n({0:0.00}):";

        private void Awake()
        {
            // The listener is added first and then called by hand, so the initial height and
            // visibility match the toggle's serialized state.
            _toggleUseChromakey.onValueChanged.AddListener(OnToggleUseChromakeyValueChanged);
            OnToggleUseChromakeyValueChanged(_toggleUseChromakey.isOn);

            // Sliders are subscribed before defaults are loaded so the assignments below refresh
            // the labels, and the dropdown is filled first because the default transition is
            // looked up by option text.
            SubscribeAllSliders();
            InitializeDropdownTransition();
            FillByDefaultShaderValues();
        }

        private void OnDestroy()
        {
            _toggleUseChromakey.onValueChanged.RemoveListener(OnToggleUseChromakeyValueChanged);
            UnsubscribeAllSliders();
        }

        public void FillByDefaultShaderValues()
        {
            // Switching the toggle off fires the listener, which shrinks the item to _normalHeight
            // and hides the detailed controls.
            _toggleUseChromakey.isOn = false;
            if (_defaultChromakeyMaterial == null) return;

            _colorSelectorItem.Color = _defaultChromakeyMaterial.GetColor("_ColorHsv");

            // Fixed offset texts; "-5.3" parses back to -5.3 through the invariant-culture parse
            // in GetData.
            _inputFieldOffsetX.text = "0";
            _inputFieldOffsetY.text = "-5.3";
            _inputFieldOffsetZ.text = "8";

            _sliderHue.value = _defaultChromakeyMaterial.GetFloat("_MaxDeviationFromTargetHue");
            _sliderSaturation.value = _defaultChromakeyMaterial.GetFloat("_MaxDeviationFromTargetSaturation");
            _sliderValue.value = _defaultChromakeyMaterial.GetFloat("_MaxDeviationFromTargetValue");

            _sliderOffset.value = _defaultChromakeyMaterial.GetFloat("_DistanceFactorOffset");
            _sliderScale.value = _defaultChromakeyMaterial.GetFloat("_DistanceFactorScale");

            // The material's integer is cast to the enum and turned into its name. For a value
            // that is not a member, ToString gives digits, nothing matches, and FindIndex returns
            // -1.
            string transitionName = ((DistanceFactorTransition)_defaultChromakeyMaterial.GetInt("_DistanceFactorTransition")).ToString();
            int desiredIndex = _dropdownTransition.options.FindIndex(d => d.text == transitionName);
            _dropdownTransition.value = desiredIndex;

            _sliderLeftOffset.value = _defaultChromakeyMaterial.GetFloat("_FrameLeftOffset");
            _sliderRightOffset.value = _defaultChromakeyMaterial.GetFloat("_FrameRightOffset");
            _sliderBottomOffset.value = _defaultChromakeyMaterial.GetFloat("_FrameBottomOffset");
            _sliderTopOffset.value = _defaultChromakeyMaterial.GetFloat("_FrameTopOffset");

            // These fixed numbers replace the colour, deviations, distance factor and frame
            // offsets read from the material above; the transition and the toggle keep the values
            // set earlier.
            _colorSelectorItem.Color = new Color(0f, 0.61f, 0f);
            _sliderLeftOffset.value = 0f;
            _sliderRightOffset.value = 0f;
            _sliderBottomOffset.value = 0f;
            _sliderTopOffset.value = 0f;
            _sliderHue.value = 0.2f;
            _sliderSaturation.value = 1f;
            _sliderValue.value = 0.84f;
            _sliderOffset.value = -0.76f;
            _sliderScale.value = 15f;
        }

        /// <summary>
        /// Builds a fresh data object from the current controls. For example, the label "Linear"
        /// parses to the enum and is stored as 12, and a label that does not parse also falls back
        /// to Linear (12).
        /// </summary>
        public ChromakeyShaderData GetData()
        {
            Color color = _colorSelectorItem.Color;

            if (!Enum.TryParse(_dropdownTransition.options[_dropdownTransition.value].text,
                    out DistanceFactorTransition distanceFactorTransition))
                distanceFactorTransition = DistanceFactorTransition.Linear;

            // The flags allow a sign, a decimal point and surrounding spaces but no thousands
            // separator or exponent. So " -5.3 " gives -5.3, while "1,5" or "1e3" fail and leave
            // the offset at 0.
            float.TryParse(_inputFieldOffsetX.text,
                NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out float offsetX);
            float.TryParse(_inputFieldOffsetY.text,
                NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out float offsetY);
            float.TryParse(_inputFieldOffsetZ.text,
                NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out float offsetZ);

            return new ChromakeyShaderData
            {
                UseChromakey = _toggleUseChromakey.isOn,
                ColorRed = color.r,
                ColorGreen = color.g,
                ColorBlue = color.b,
                ColorAlpha = color.a,
                OffsetX = offsetX,
                OffsetY = offsetY,
                OffsetZ = offsetZ,
                MaxDeviationHue = _sliderHue.value,
                MaxDeviationSaturation = _sliderSaturation.value,
                MaxDeviationValue = _sliderValue.value,
                DistanceFactorOffset = _sliderOffset.value,
                DistanceFactorScale = _sliderScale.value,
                DistanceFactorTransition = (int)distanceFactorTransition,
                FrameLeftOffset = _sliderLeftOffset.value,
                FrameRightOffset = _sliderRightOffset.value,
                FrameBottomOffset = _sliderBottomOffset.value,
                FrameTopOffset = _sliderTopOffset.value
            };
        }

        /// <summary>
        /// Expects non-null data. Setting the toggle fires the layout handler, and setting sliders
        /// refreshes their labels through the listeners added in Awake.
        /// </summary>
        public void SetData(ChromakeyShaderData data)
        {
            _toggleUseChromakey.isOn = data.UseChromakey;
            // The ColorSelectorItem setter pushes each channel into its own slider, which updates
            // its label and preview.
            _colorSelectorItem.Color = new Color(data.ColorRed, data.ColorGreen, data.ColorBlue, data.ColorAlpha);

            // Written with the invariant culture, matching the invariant parse in GetData, so
            // -5.3 stays "-5.3" under every locale.
            _inputFieldOffsetX.text = data.OffsetX.ToString(CultureInfo.InvariantCulture);
            _inputFieldOffsetY.text = data.OffsetY.ToString(CultureInfo.InvariantCulture);
            _inputFieldOffsetZ.text = data.OffsetZ.ToString(CultureInfo.InvariantCulture);

            _sliderHue.value = data.MaxDeviationHue;
            _sliderSaturation.value = data.MaxDeviationSaturation;
            _sliderValue.value = data.MaxDeviationValue;
            _sliderOffset.value = data.DistanceFactorOffset;
            _sliderScale.value = data.DistanceFactorScale;
            // The stored integer is cast back to the enum, for example 12 becomes Linear, and the
            // dropdown is matched by that name.
            SetTransitionDropdownOffset((DistanceFactorTransition)data.DistanceFactorTransition);

            _sliderLeftOffset.value = data.FrameLeftOffset;
            _sliderRightOffset.value = data.FrameRightOffset;
            _sliderBottomOffset.value = data.FrameBottomOffset;
            _sliderTopOffset.value = data.FrameTopOffset;
        }

        /// <summary>
        /// Select transition in dropdown values
        /// </summary>
        private void SetTransitionDropdownOffset(DistanceFactorTransition transition)
        {
            // A value that is not a defined member turns into digits, matches no option, and
            // yields index -1.
            string transitionName = transition.ToString();
            int desiredIndex = _dropdownTransition.options.FindIndex(d => d.text == transitionName);
            _dropdownTransition.value = desiredIndex;
        }

        /// <summary>
        /// The listeners are anonymous lambdas, each bound to its own label and format string. They
        /// cannot be removed one by one, so UnsubscribeAllSliders clears the sliders' events
        /// instead.
        /// </summary>
        private void SubscribeAllSliders()
        {
            // Max Deviation
            _sliderHue.onValueChanged.AddListener((value) => UpdateSliderText(_textHue, formattedTextHue, value));
            _sliderSaturation.onValueChanged.AddListener((value) =>
                UpdateSliderText(_textSaturation, formattedTextSaturation, value));
            _sliderValue.onValueChanged.AddListener((value) => UpdateSliderText(_textValue, formattedTextValue, value));
            // Distance Factor
            _sliderOffset.onValueChanged.AddListener((value) =>
                UpdateSliderText(_textOffset, formattedTextOffset, value));
            _sliderScale.onValueChanged.AddListener((value) => UpdateSliderText(_textScale, formattedTextScale, value));
            // Frame
            _sliderLeftOffset.onValueChanged.AddListener((value) =>
                UpdateSliderText(_textLeftOffset, formattedTextLeftOffset, value));
            _sliderRightOffset.onValueChanged.AddListener((value) =>
                UpdateSliderText(_textRightOffset, formattedTextRightOffset, value));
            _sliderBottomOffset.onValueChanged.AddListener((value) =>
                UpdateSliderText(_textBottomOffset, formattedTextBottomOffset, value));
            _sliderTopOffset.onValueChanged.AddListener((value) =>
                UpdateSliderText(_textTopOffset, formattedTextTopOffset, value));
        }

        /// <summary>
        /// Removes every runtime listener on these sliders, including any added by other code.
        /// </summary>
        private void UnsubscribeAllSliders()
        {
            _sliderHue.onValueChanged.RemoveAllListeners();
            _sliderSaturation.onValueChanged.RemoveAllListeners();
            _sliderValue.onValueChanged.RemoveAllListeners();
            _sliderOffset.onValueChanged.RemoveAllListeners();
            _sliderScale.onValueChanged.RemoveAllListeners();
            _sliderLeftOffset.onValueChanged.RemoveAllListeners();
            _sliderRightOffset.onValueChanged.RemoveAllListeners();
            _sliderBottomOffset.onValueChanged.RemoveAllListeners();
            _sliderTopOffset.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Replaces whatever options the dropdown was configured with by the enum names, in
        /// ascending value order.
        /// </summary>
        private void InitializeDropdownTransition()
        {
            List<Dropdown.OptionData> dropdownOptions = new List<Dropdown.OptionData>();

            foreach (string name in Enum.GetNames(typeof(DistanceFactorTransition)))
            {
                dropdownOptions.Add(new Dropdown.OptionData(name));
            }

            _dropdownTransition.ClearOptions();
            _dropdownTransition.AddOptions(dropdownOptions);
        }

        private void UpdateSliderText(Text sliderText, string formattedString, float value)
        {
            // For example the scale slider at 15 produces "Scale\n(15.00):".
            sliderText.text = string.Format(formattedString, value);
        }

        private void OnToggleUseChromakeyValueChanged(bool value)
        {
            // Only the height changes; the width is kept as it is.
            _videoItem.sizeDelta = new Vector2(_videoItem.sizeDelta.x, value ? _chromakeyHeight : _normalHeight);
            _disablingElementsParent.SetActive(value);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRectTransfrom);
        }
    }
}
