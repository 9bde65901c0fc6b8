/*
 * Holds the translation table and the current language index, which lives in GameSettingsData and
 * is saved through LocalModel. Init loads the serialized text assets, builds the list of language
 * names from the first row of the saved TSV and clamps the stored index, so it has to run before
 * any lookup or change. Changing the language or the list raises events that text localizers and
 * the dropdown react to, and then saves the settings.
 */
using System;
using System.Collections.Generic;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Modules.Localization.Model.Data;
using SelviVio.Core.Modules.Localization.Model.Utils;
using UnityEngine;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Patterns.Singleton;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Core.Constants;


namespace SelviVio.Core.Modules.Localization
{
    public class LocalizationModule : BaseMonoModule<LocalizationModule>
    {
        public static event Action OnLocalizationChanged = () => {};
        public static event Action OnLocalizationsChanged = () => {};
        
        [SerializeField]
        List<TextAsset> _textAssetsLocalizations;
        
        private static readonly List<TextAsset> AddedLocalizations = new List<TextAsset>();
        
        private static readonly LocalizationTable LocalizationTable = new LocalizationTable();

        //--//
        
        public static int CurrentLocalizationId => GameSettings.Localization;
        public static List<string> Localizations { get; private set; }
        
        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>(DataIds.GameSettings);

        //--//
        
        public static void Init()
        {
            Instance._textAssetsLocalizations.ForEach(AddLocalization);
            
            // Localizations must be set before clamping, because ClampLocalization reads its
            // Count.
            Localizations = SetLocalizationsFrom(GameSettings.Localizations);
            GameSettings.Localization = ClampLocalization(CurrentLocalizationId);
        }
        
        public static void AddLocalization(TextAsset textAsset)
        {
            if (AddedLocalizations.Contains(textAsset))
                return;
            
            // The same asset is added only once, but a row from another text with the same id
            // overwrites the earlier one.
            AddLocalization(textAsset.text);
            AddedLocalizations.Add(textAsset);
        }

        public static void AddLocalization(string text) =>
            LocalizationUtil.LoadLocalizationTo(LocalizationTable, text);

        //--//
        
        public static string GetLocalizationFor(string id) =>
            GetLocalizationFor(id, Array.Empty<object>());
        
        public static string GetLocalizationFor(string id, params object[] forFormat)
        {
            var localization = LocalizationTable.GetLocalization(id, CurrentLocalizationId);
            // With no arguments the string is returned as is, so braces in it are not read as
            // placeholders.
            return forFormat.Length == 0 ? localization : string.Format(localization, forFormat);
        }
        
        //--//

        public static void ChangeLocalization(int localizationId)
        {
            GameSettings.Localization = ClampLocalization(localizationId);
            OnLocalizationChanged();
            LocalModel.Save(GameSettings);
        }
        
        public static void ChangeLocalizations(string localizations)
        {
            GameSettings.Localizations = localizations;
            
            Localizations = SetLocalizationsFrom(GameSettings.Localizations);
            GameSettings.Localization = ClampLocalization(CurrentLocalizationId);
            
            // The list event fires first, so listeners rebuild their options before the selection
            // moves.
            OnLocalizationsChanged();
            OnLocalizationChanged();
            LocalModel.Save(GameSettings);
        }

        private static List<string> SetLocalizationsFrom(string localizations) =>
            new List<string>(localizations.ParseTsv()[0]);

        private static int ClampLocalization(int localization)
        {
            // Only indices that are too large are reset: with three languages, a stored index of 5
            // becomes 0.
            if (localization >= Localizations.Count)
                return 0;
            
            return localization;
        }
    }
}
