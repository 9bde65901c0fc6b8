/*
 * Tests localization and device settings. A tab-separated text table, with the key first and one
 * column per language, feeds LocalizationModule. Text localizers and a TMP dropdown helper are
 * added on top of it to check relocalizing, fallback, the saving of the chosen language, and how
 * the dropdown reacts when the language list changes. The last test uses LocalModel alone, saving
 * settings under one id and reading them back under another id through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.Localization.Components.Helpers;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Libs.SerializationLib.Model.Data.Local;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// The languages (LocalizationModule with its texts, localizers and dropdown) and the settings
    /// kept on the device through LocalModel.
    /// </summary>
    public class LocalTests
    {
        public LocalTests() => World.Clear();

        /// <summary>
        /// Rows are split by newline and columns by tab: local.greet has two languages, local.bye
        /// only the first, and local.solo none.
        /// </summary>
        private static readonly TextAsset Texts = new TextAsset("local.greet\tHello\tПривіт\nlocal.bye\tBye\nlocal.solo");

        /// <summary>
        /// Language 0 is chosen before the localizers are built, and two frames pass before the
        /// texts are read.
        /// </summary>
        private static TMP_Dropdown BuildLanguageScene(out Text greet, out Text bye)
        {
            Host.Build(() => World.Add<LocalizationModule>().Set("_textAssetsLocalizations", new List<TextAsset> { Texts }));
            LocalizationModule.Init();
            LocalizationModule.ChangeLocalizations(Values.DefaultLocalizations);
            LocalizationModule.ChangeLocalization(0);

            Text greetText = null, byeText = null;
            TMP_Dropdown dropdown = null;
            Host.Build(() =>
            {
                greetText = World.Add<Text>();
                greetText.gameObject.AddComponent<TextLocalizer>().Set("_id", "local.greet");
                // With no id, the label's own text is the key.
                byeText = World.Add<Text>();
                byeText.text = "local.bye";
                byeText.gameObject.AddComponent<TextLocalizer>();
                dropdown = World.Add<TMP_Dropdown>();
                dropdown.gameObject.AddComponent<LocalizationDropdownHelper>().Set("_dropdown", dropdown);
            });
            Host.Frames(2);
            greet = greetText;
            bye = byeText;
            return dropdown;
        }

        [Fact]
        public void PickingALanguageInTheDropdownRelocalizesTheTextsAndIsSaved()
        {
            var dropdown = BuildLanguageScene(out var greet, out var bye);
            // The dropdown options come from Values.DefaultLocalizations, in list order.
            Assert.Equal(new[] { "English", "Українська" }, dropdown.options.Select(o => o.text));
            Assert.Equal("Hello", greet.text);
            // A row with no text for any language returns its key.
            Assert.Equal("local.solo", LocalizationModule.GetLocalizationFor("local.solo"));

            // The bye label is inactive while the language changes.
            bye.gameObject.SetActive(false);
            dropdown.value = 1;
            bye.gameObject.SetActive(true);

            Assert.Equal(1, LocalizationModule.CurrentLocalizationId);
            Assert.Equal("Привіт", greet.text);
            // A row without this language's column falls back to the first language.
            Assert.Equal("Bye", bye.text);
            var saved = new GameSettingsData();
            // The saved settings sit in PlayerPrefs as Base64 text of the serialized bytes, under
            // selviVioLocal1.
            saved.DeserializeBytes(Convert.FromBase64String(PlayerPrefs.GetString("selviVioLocal1")));
            Assert.Equal(1, saved.Localization);
        }

        [Fact]
        public void ANewLanguageListRebuildsTheDropdownAndDropsAChoiceNoLongerListed()
        {
            var dropdown = BuildLanguageScene(out var greet, out _);
            LocalizationModule.ChangeLocalizations("English\tУкраїнська\tPolski");
            // Index 2 has no column in the table, so greet falls back to the first language.
            dropdown.value = 2;
            Assert.Equal(2, LocalizationModule.CurrentLocalizationId);
            Assert.Equal("Hello", greet.text);

            LocalizationModule.ChangeLocalizations("English\tУкраїнська");

            // The chosen index 2 is past the new two-item list, so the choice returns to 0 and the
            // dropdown is rebuilt to match.
            Assert.Equal(0, LocalizationModule.CurrentLocalizationId);
            Assert.Equal(2, dropdown.options.Count);
            Assert.Equal(0, dropdown.value);
            Assert.Equal("English\tУкраїнська", LocalModel.GetOrInit<GameSettingsData>().Localizations);
        }

        [Fact]
        public void SettingsSavedThroughLocalModelReachItsListenersAndAreReadBackNextRun()
        {
            // The same id returns the same instance, so changes made here are what gets saved.
            var settings = LocalModel.GetOrInit<GameSettingsData>(904);
            Assert.Same(settings, LocalModel.GetOrInit<GameSettingsData>(904));
            settings.UseThirdPersonCamera = false;
            settings.SpecialObjectLocalIds = new[] { 2 };
            settings.LastResolutionX = 1280;
            settings.LastResolutionY = 720;
            var heard = new List<LocalSerializedData>();
            Action<GameSettingsData> handler = heard.Add;
            LocalModel.DataEvents.AddHandler(handler);

            LocalModel.SaveAndDispatch(settings);
            LocalModel.DataEvents.RemoveHandler(handler);
            // The next run starts from what PlayerPrefs keeps under the key.
            PlayerPrefs.SetString("selviVioLocal905", PlayerPrefs.GetString(settings.Key));
            var next = LocalModel.GetOrInit<GameSettingsData>(905);

            // Listeners get the saved instance itself, once.
            Assert.Same(settings, Assert.Single(heard));
            Assert.False(next.UseThirdPersonCamera);
            Assert.Equal(new[] { 2 }, next.SpecialObjectLocalIds);
            Assert.Equal(new Vector2Int(1280, 720), next.LastResolution);
            // Id 906 has nothing stored, so its value is the default, true.
            Assert.True(LocalModel.GetOrInit<GameSettingsData>(906).UseThirdPersonCamera);
        }
    }
}
