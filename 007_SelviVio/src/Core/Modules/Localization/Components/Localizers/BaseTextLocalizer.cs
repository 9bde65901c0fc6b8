/*
 * Puts a localized string into a text label, with subclasses writing, clearing and reading that
 * label. The key and the format arguments come from serialized fields, from ChangeId at run time
 * or, when no key is set, from the label's current text. The text is refreshed on enable and on
 * every OnLocalizationChanged while the component is enabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Core.Modules.Localization.Components.Localizers
{
    public abstract class BaseTextLocalizer : MonoBehaviour
    {
        [SerializeField]
        string _id;
        
        [SerializeField]
        string[] _customValues = new string[0];

        private object[] _forFormat = new object[0];
        
        
        private string Id
        {
            get
            {
                // An empty key falls back to the label's text, so a label typed in the editor acts
                // as its own key.
                if (string.IsNullOrEmpty(_id))
                    _id = GetLabelText();

                return _id;
            }
        }
        
        private object[] ForFormat
        {
            get
            {
                // Serialized custom values are used only while no other arguments are set, so
                // ChangeId without arguments falls back to them.
                if (_forFormat.Length == 0 && _customValues.Length > 0)
                    _forFormat = _customValues.Select(v => (object)v).ToArray();
                
                return _forFormat;
            }
        }
        
        
        public static void AddLocalizationAndChangeId(BaseTextLocalizer text, string localizations)
        {
            LocalizationModule.AddLocalization(localizations);
            
            // The first cell of the first TSV row becomes the new key.
            text.ChangeId(localizations.ParseTsv()?[0]?[0]);
        }
        
        public void ChangeId(string id, params object[] forFormat)
        {
            _id = id;
            _forFormat = forFormat;

            UpdateText();
        }

        public void ResetText()
        {
            _id = string.Empty;
            
            ResetTextImpl();
        }


        protected virtual void OnEnable()
        {
            UpdateText();
            LocalizationModule.OnLocalizationChanged += UpdateText;
        }
        
        protected virtual void OnDisable() => 
            LocalizationModule.OnLocalizationChanged -= UpdateText;

        protected abstract void UpdateText();

        protected string GetLocalized() =>
            LocalizationModule.GetLocalizationFor(Id, ForFormat);
        
        protected abstract void ResetTextImpl();

        protected abstract string GetLabelText();
    }
}
