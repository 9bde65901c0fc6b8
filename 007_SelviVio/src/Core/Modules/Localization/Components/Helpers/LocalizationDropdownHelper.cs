/*
 * Keeps a TMP dropdown in step with LocalizationModule: the options are the language names and the
 * selected index is the current localization id. Choosing an option calls ChangeLocalization with
 * that index, while module events rebuild the options or move the selection.
 */
using SelviVio.Core.Modules.Localization.Model.Data;
using PrinoNo.CoreLib.Utils.UnityBased;
using TMPro;
using UnityEngine;


namespace SelviVio.Core.Modules.Localization.Components.Helpers
{
    public class LocalizationDropdownHelper : MonoBehaviour
    {
        [SerializeField]
        TMP_Dropdown _dropdown;
        
        private void OnEnable()
        {
            AddHandlers();
        }

        private void Start()
        {
            UpdateDropdown();
            // The selection is set one frame later, and without notification, so it does not call
            // ChangeLocalization back.
            CoroutinesUtil.CallNextFrame(this, UpdateDropdownValue);
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void UpdateDropdown()
        {
            _dropdown.ClearOptions();
            _dropdown.AddOptions(LocalizationModule.Localizations);
        }
        
        private void UpdateDropdownValue() => 
            _dropdown.SetValueWithoutNotify(LocalizationModule.CurrentLocalizationId);

        //--//--//--

        private void AddHandlers()
        {
            _dropdown.onValueChanged.AddListener(LocalizationModule.ChangeLocalization);
            // Rebuilding the options does not restore the selection by itself; ChangeLocalizations
            // raises OnLocalizationChanged right after, and that call moves it.
            LocalizationModule.OnLocalizationsChanged += UpdateDropdown;
            LocalizationModule.OnLocalizationChanged += UpdateDropdownValue;
        }
        
        private void RemoveHandlers()
        {
            _dropdown.onValueChanged.RemoveListener(LocalizationModule.ChangeLocalization);
            LocalizationModule.OnLocalizationsChanged -= UpdateDropdown;
            LocalizationModule.OnLocalizationChanged -= UpdateDropdownValue;
        }
    }
}
