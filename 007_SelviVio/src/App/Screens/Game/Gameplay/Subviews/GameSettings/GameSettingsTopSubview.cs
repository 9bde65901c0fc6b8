/*
 * A settings panel that loads the saved game settings, the voice service's microphone list, the
 * resolution module and Unity's quality level into dropdowns, toggles and sliders, and writes the
 * user's changes back. Each time it is enabled it rebuilds every control from the current state
 * and only then attaches listeners, so setting the initial values does not run any handler;
 * disabling it detaches them again. Most handlers change the shared GameSettingsData from
 * LocalModel and either save it with a dispatch or only save it. A localization change rebuilds
 * the two dropdowns whose labels are localized strings.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Model.Admin;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Modules.Localization;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using PrinoNo.CoreLib.Utils.UnityBased;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.GameSettings
{
    public class GameSettingsTopSubview : BaseTopSubview
    {
        /// <summary>
        /// Dropdown index equals Unity quality level index, with labels from keys stng.Quality0
        /// through stng.Quality5.
        /// </summary>
        private const int NumQualityLevels = 6;
        /// <summary>
        /// Vegetation options are indices 0..4; index n stands for ids 1..n being present in
        /// SpecialObjectLocalIds.
        /// </summary>
        private const int NumVegetationLevels = 5;

        [SerializeField] private TMP_Dropdown _dropdownMic;
        [SerializeField] private TMP_Dropdown _dropdownScreenResolution;
        [SerializeField] private TMP_Dropdown _dropdownGraphicsQuality;
        [SerializeField] private TMP_Dropdown _dropdownVegetationLevel;
        [SerializeField] private Toggle _togglePushToTalk;
        [SerializeField] private Toggle _toggleBadges;
        [SerializeField] private Toggle _toggleThirdPerson;
        [SerializeField] private Toggle _toggleChatNotifications;
        [SerializeField] private Toggle _toggleShowHotKeys;
        [SerializeField] private Slider _sliderNoiseReduction;
        [SerializeField] private Slider _sliderRotateSensitivity;
        [SerializeField] private Button _buttonAdmin;

        /// <summary>
        /// Static, so every instance shares these lists; the Fill methods clear them before
        /// refilling so repeated enables or language changes do not add duplicates.
        /// </summary>
        private static readonly List<string> QualityLevels = new List<string>();
        private static readonly List<string> VegetationLevels = new List<string>();
        /// <summary>
        /// Re-read through GetOrInit on every access rather than cached in a field.
        /// </summary>
        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>();

        public void Show()
        {
            gameObject.SetActive(true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            InitMicDropdown();
            InitScreenResolutionDropdown();
            InitGraphicsQualityDropdown();
            InitVegetationLevelDropdown();
            InitToggles();
            InitSliders();
            // Listeners are added after all Init calls so assigning the initial values does not
            // run the handlers and re-save unchanged settings.
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Unsubscribing here stops the static localization event from calling into a disabled
            // view.
            RemoveHandlers();
        }

        private void AddHandlers()
        {
            _dropdownMic.onValueChanged.AddListener(MicHandler);
            _dropdownScreenResolution.onValueChanged.AddListener(ScreenResolutionHandler);
            _dropdownGraphicsQuality.onValueChanged.AddListener(GraphicsQualityHandler);
            _dropdownVegetationLevel.onValueChanged.AddListener(VegetationLevelHandler);
            _togglePushToTalk.onValueChanged.AddListener(PushToTalkHandler);
            _toggleBadges.onValueChanged.AddListener(BadgesHandler);
            _toggleThirdPerson.onValueChanged.AddListener(ThirdPersonHandler);
            _toggleChatNotifications.onValueChanged.AddListener(ChatNotificationsHandler);
            _toggleShowHotKeys.onValueChanged.AddListener(ShowHotKeysHandler);
            _sliderRotateSensitivity.onValueChanged.AddListener(RotateSensitivityHandler);
            _sliderNoiseReduction.onValueChanged.AddListener(NoiseReductionHandler);
            _buttonAdmin.onClick.AddListener(AdminClickHandler);

            LocalizationModule.OnLocalizationChanged += LocalizationChangedHandler;
        }

        private void RemoveHandlers()
        {
            _dropdownMic.onValueChanged.RemoveListener(MicHandler);
            _dropdownScreenResolution.onValueChanged.RemoveListener(ScreenResolutionHandler);
            _dropdownGraphicsQuality.onValueChanged.RemoveListener(GraphicsQualityHandler);
            _dropdownVegetationLevel.onValueChanged.RemoveListener(VegetationLevelHandler);
            _togglePushToTalk.onValueChanged.RemoveListener(PushToTalkHandler);
            _toggleBadges.onValueChanged.RemoveListener(BadgesHandler);
            _toggleThirdPerson.onValueChanged.RemoveListener(ThirdPersonHandler);
            _toggleChatNotifications.onValueChanged.RemoveListener(ChatNotificationsHandler);
            _toggleShowHotKeys.onValueChanged.RemoveListener(ShowHotKeysHandler);
            _sliderRotateSensitivity.onValueChanged.RemoveListener(RotateSensitivityHandler);
            _sliderNoiseReduction.onValueChanged.RemoveListener(NoiseReductionHandler);
            _buttonAdmin.onClick.RemoveListener(AdminClickHandler);

            LocalizationModule.OnLocalizationChanged -= LocalizationChangedHandler;
        }

        private void InitMicDropdown()
        {
            // Refreshing first makes MicNames reflect the devices present at the moment the panel
            // opens.
            VoiceService.RefreshMicList();
            
            _dropdownMic.ClearOptions();
            _dropdownMic.AddOptions(VoiceService.MicNames);
            // CurrentMic is used directly as an option index into MicNames.
            _dropdownMic.value = VoiceService.CurrentMic;
        }

        private void InitScreenResolutionDropdown()
        {
            _dropdownScreenResolution.ClearOptions();
            _dropdownScreenResolution.AddOptions(ResolutionsModule.ResolutionsNames);
            _dropdownScreenResolution.value = ResolutionsModule.CurrentResolution;
        }

        private void InitGraphicsQualityDropdown()
        {
            FillQualityLevels();
            
            _dropdownGraphicsQuality.ClearOptions();
            _dropdownGraphicsQuality.AddOptions(QualityLevels);
            // Works because FillQualityLevels adds labels in level order starting at 0.
            _dropdownGraphicsQuality.value = QualitySettings.GetQualityLevel();
        }

        private void InitVegetationLevelDropdown()
        {
            FillVegetationLevels();
            
            _dropdownVegetationLevel.ClearOptions();
            _dropdownVegetationLevel.AddOptions(VegetationLevels);
            _dropdownVegetationLevel.value = GetVegetationLevel();
        }

        private void InitToggles()
        {
            _togglePushToTalk.isOn = GameSettings.UsePushToTalk;
            _toggleBadges.isOn = GameSettings.AreBadgesEnabled;
            _toggleThirdPerson.isOn = GameSettings.UseThirdPersonCamera;
            _toggleChatNotifications.isOn = GameSettings.ShowChatNotifications;
            _toggleShowHotKeys.isOn = GameSettings.ShowHotKeys;
        }

        private void InitSliders()
        {
            _sliderRotateSensitivity.value = GameSettings.RotateSensitivity;
            _sliderNoiseReduction.value = GameSettings.NoiseReduction;
        }

        private static void ScreenResolutionHandler(int value)
        {
            // The chosen pixel size is stored and persisted with Save, without a dispatch.
            ResolutionsModule.SelectResolution(value);
            GameSettings.LastResolutionX = ResolutionsModule.Resolution.x;
            GameSettings.LastResolutionY = ResolutionsModule.Resolution.y;
            LocalModel.Save(GameSettings);
        }

        private void GraphicsQualityHandler(int value)
        {
            // Skips the work when the level is already active, which is the case when a rebuild
            // sets the dropdown to the current level. Otherwise the quality change is applied a
            // frame later instead of inside the dropdown callback.
            if (value != QualitySettings.GetQualityLevel())
            {
                this.CallNextFrame(() => { QualitySettings.SetQualityLevel(value); });
            }
        }

        /// <summary>
        /// Only these two dropdowns have localized labels. While the listeners are attached,
        /// reassigning their values here can run the handlers when the value changes.
        /// </summary>
        private void LocalizationChangedHandler()
        {
            InitGraphicsQualityDropdown();
            InitVegetationLevelDropdown();
        }

        private void AdminClickHandler()
        {
            // The settings view is hidden before the admin view is requested.
            Hide();
            AdminModel.DispatchWantShowAdmin();
        }

        private static void ThirdPersonHandler(bool value)
        {
            GameSettings.UseThirdPersonCamera = value;
            LocalModel.SaveAndDispatch(GameSettings);
        }

        private static void MicHandler(int value)
        {
            // Ignores indices outside the current mic list. The device is stored by name, not by
            // index.
            if (value < VoiceService.MicNames.Count && value >= 0)
            {
                GameSettings.LastMicName = VoiceService.MicNames[value];
                LocalModel.SaveAndDispatch(GameSettings);
            }
        }

        /// <summary>
        /// Makes ids 1..value present and ids value+1..4 absent, leaving any other ids untouched.
        /// Example: ids [2, 7] with value 2 adds 1, giving [2, 7, 1], then removes 3 and 4 (neither
        /// is present), so [2, 7, 1] is saved. Value 0 adds nothing and removes 1..4.
        /// </summary>
        private static void VegetationLevelHandler(int value)
        {
            GameSettingsData gameSettings = GameSettings;

            // Works on a copy and swaps in the new array only after both passes.
            var specialObjects = new List<int>(gameSettings.SpecialObjectLocalIds);

            for (int level = 1; level <= value; ++level)
            {
                if (!specialObjects.Contains(level))
                {
                    specialObjects.Add(level);
                }
            }

            // The upper bound is exclusive, so 4 is the highest id removed, matching the five
            // levels 0..4.
            for (int level = (value + 1); level < NumVegetationLevels; ++level)
            {
                specialObjects.Remove(level);
            }

            gameSettings.SpecialObjectLocalIds = specialObjects.ToArray();
            LocalModel.SaveAndDispatch(gameSettings);
        }

        private static void PushToTalkHandler(bool value)
        {
            GameSettings.UsePushToTalk = value;
            LocalModel.SaveAndDispatch(GameSettings);
        }

        /// <summary>
        /// Saved without a dispatch, unlike the push-to-talk, camera, hotkey and slider handlers,
        /// so subscribers are not notified of this change.
        /// </summary>
        private static void BadgesHandler(bool value)
        {
            GameSettings.AreBadgesEnabled = value;
            LocalModel.Save(GameSettings);
        }

        private static void ChatNotificationsHandler(bool value)
        {
            GameSettings.ShowChatNotifications = value;
            // Also only saved, not dispatched.
            LocalModel.Save(GameSettings);
        }

        private static void ShowHotKeysHandler(bool value)
        {
            GameSettings.ShowHotKeys = value;
            LocalModel.SaveAndDispatch(GameSettings);
        }

        private static void RotateSensitivityHandler(float value)
        {
            GameSettings.RotateSensitivity = value;
            // The slider's float is stored as is; any range comes from the slider's own min and
            // max.
            LocalModel.SaveAndDispatch(GameSettings);
        }

        private static void NoiseReductionHandler(float value)
        {
            GameSettings.NoiseReduction = value;
            LocalModel.SaveAndDispatch(GameSettings);
        }

        private static void FillQualityLevels()
        {
            QualityLevels.Clear();

            for (int level = 0; level < NumQualityLevels; ++level)
            {
                // Keys are built from the zero-based level, stng.Quality0 through stng.Quality5.
                string name = LocalizationModule.GetLocalizationFor($"stng.Quality{level}");
                QualityLevels.Add(name);
            }
        }
        
        private static void FillVegetationLevels()
        {
            VegetationLevels.Clear();

            for (int level = 0; level < NumVegetationLevels; ++level)
            {
                // Passes level + 1 as an argument, so labels are numbered from 1 while dropdown
                // indices start at 0.
                string name = LocalizationModule.GetLocalizationFor("stng.VegetationLevel#", level + 1);
                VegetationLevels.Add(name);
            }
        }

        /// <summary>
        /// The reverse of VegetationLevelHandler: the highest id from 4 down to 1 that is present
        /// wins, even with gaps. Example: ids [1, 3] gives 3 although 2 is missing.
        /// </summary>
        private static int GetVegetationLevel()
        {
            int[] ids = GameSettings.SpecialObjectLocalIds;

            for (int level = (NumVegetationLevels - 1); level > 0; --level)
            {
                if (Array.IndexOf(ids, level) >= 0)
                {
                    return level;
                }
            }

            // No id in 1..4 is present, so the lowest level is shown.
            return 0;
        }
    }
}
