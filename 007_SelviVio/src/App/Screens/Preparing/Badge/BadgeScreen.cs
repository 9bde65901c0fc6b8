/*
 * Two-page form that prepares the user's badge before the next scene loads. On enable it fills
 * name, position and company from the start event data, loads the photo, rebuilds the category
 * dropdown and shows page 0. Next on page 0 checks the name and the policy toggle and stores the
 * badge in UsersModel. It then opens page 1 if the config has company categories, or loads the
 * next scene if not. Next on page 1 checks the category and stores its index, plus free text when
 * the last category is used as a custom choice.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Configs;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.App.Modules.Config;
using Toggle = UnityEngine.UI.Toggle;

namespace SelviVio.App.Screens.Preparing.Badge
{
    public class BadgeScreen : BasePreparingScreen
    {
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private TMP_Dropdown _dropdownCategory;
        [SerializeField] private TMP_InputField _inputCompany;
        [SerializeField] private TMP_InputField _inputCompanyCategory;
        [SerializeField] private TMP_InputField _inputName;
        [SerializeField] private TMP_InputField _inputPosition;
        [SerializeField] private LoadingHelperUi _loadingHelper;
        [SerializeField] private List<GameObject> _pages;
        [SerializeField] private Toggle _togglePolicy;

        private static StartEventData StartEventData => SharedModel.StartEventData;
        private static BadgesConfig Config => ConfigModule.GetConfig<BadgesConfig>();

        /// <summary>
        /// This is true only when the config has categories, allows the last one as free text, and
        /// that last one is selected.
        /// </summary>
        private bool UseLastCategory => Config.HasCompanyCategories && Config._useLastCategoryAsOther && IsLastCategorySelected;
        /// <summary>
        /// Option 0 is the placeholder prompt. So option 1 maps to category 0, and the placeholder
        /// gives -1.
        /// </summary>
        private int SelectedCategory => _dropdownCategory.value - 1;
        private bool IsLastCategorySelected => SelectedCategory == Config.LastIndex;

        private int CurrentPage { get; set; }

        protected void OnEnable()
        {
            // Categories are rebuilt before the input state is computed, because that state reads
            // the dropdown value.
            UpdateBadge();
            UpdateCategories();
            UpdateCategoryInputState();
            GoPage(0);
        }

        protected void Awake()
        {
            InitHandlers();
        }

        private void InitHandlers()
        {
            _buttonNext.onClick.AddListener(NextHandler);
            _buttonNextNavigator.onClick.AddListener(NextHandler);
            _dropdownCategory.onValueChanged.AddListener(UpdateCategoryInputState);
        }

        private void UpdateBadge()
        {
            UpdatePhoto();
            UpdateBadgeInfo();
        }

        private void UpdatePhoto()
        {
            if (!string.IsNullOrEmpty(StartEventData._userPhotoUrl))
            {
                // The photo key is the user id with a "u" prefix, so user id 42 gives "u42".
                // Without a photo URL, the helper is left as it was.
                _loadingHelper.Set("u" + StartEventData._userId, StartEventData._userPhotoUrl);
            }
        }

        private void UpdateBadgeInfo()
        {
            _inputName.text = StartEventData._userName;
            _inputPosition.text = StartEventData._userPosition;
            _inputCompany.text = StartEventData._userCompany;
        }

        private void UpdateCategories()
        {
            if (Config.HasCompanyCategories)
            {
                // The placeholder key comes first. Union also drops duplicates, so a repeated id
                // shows once. Each entry is then replaced by its localized text.
                var options = new[] { "bdg.CompanyCategory..." }.Union(Config._companyCategoriesIds).Select(LocalizationModule.GetLocalizationFor).ToList();
                _dropdownCategory.ClearOptions();
                _dropdownCategory.AddOptions(options);
                // Selects the placeholder, so every visit starts with no category chosen.
                _dropdownCategory.value = 0;
            }
        }

        /// <summary>
        /// The unused int lets this method serve both as the dropdown listener and as a plain call.
        /// </summary>
        private void UpdateCategoryInputState(int _ = 0)
        {
            _inputCompanyCategory.gameObject.SetActive(UseLastCategory);
        }

        private void GoPage(int page)
        {
            CurrentPage = page;

            for (int i = 0; i < _pages.Count; i++)
            {
                // Only the page at CurrentPage stays active. An index past the list hides every
                // page.
                _pages[i].SetActive(i == CurrentPage);
            }
        }

        private void NextHandler()
        {
            // Page 0 is the badge page. Any other page counts as the category page.
            if (CurrentPage == 0)
            {
                TryHandleBadge();
                return;
            }

            TryHandleCategory();
        }

        private void TryHandleBadge()
        {
            if (_inputName.ValidateName() && _togglePolicy.ValidatePrivacyPolicy())
            {
                HandleBadge();
                GoNextScreenOrPage();
            }
        }

        private void HandleBadge()
        {
            // Values are trimmed before storing, so text with only spaces is stored as empty.
            var name = _inputName.text.Trim();
            var company = _inputCompany.text.Trim();
            var position = _inputPosition.text.Trim();
            UsersModel.PrepareCurrent(name, position, company, StartEventData._userPhotoUrl);
        }

        private void GoNextScreenOrPage()
        {
            // Without categories, page 1 is never shown and the next scene loads right after the
            // badge page.
            if (Config.HasCompanyCategories)
            {
                GoPage(1);
                return;
            }

            BaseSelviVioApp.LoadContentToNextScene();
        }

        private void TryHandleCategory()
        {
            if (_dropdownCategory.ValidateCompanyCategory())
            {
                // Free text is passed only for the custom last category. Otherwise an empty string
                // is passed, even if the hidden field still holds text.
                var userCategory = UseLastCategory ? _inputCompanyCategory.text : string.Empty;
                UsersModel.PrepareCurrent(SelectedCategory, userCategory);
                BaseSelviVioApp.LoadContentToNextScene();
            }
        }
    }
}
