/*
 * Editor for theme settings: a title, an integer index offset and a list of themes entered one per
 * line. Send writes them into Data and sends it to the server, and SetUiFromData reads them back
 * into the fields.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Settings {
	public class ThemeSettingsItem : BaseSettingsItem<ThemeSettingsData> {
		[SerializeField] private TMP_InputField _inputFieldTitle		= null;
		[SerializeField] private TMP_InputField _inputFieldIndexOffset	= null;
		[SerializeField] private TMP_InputField _inputFieldThemes		= null;

		protected override void Send(Action onSuccess) {
			Data.Title = _inputFieldTitle.text;
			Data.IndexOffset = int.Parse(_inputFieldIndexOffset.text);
			// Splitting on '\n' mirrors the join in SetUiFromData; blank lines become empty theme
			// entries.
			Data.Themes = _inputFieldThemes.text.Split('\n');

			CommunicationSystem.SendServerActivity(Data, onSuccess);
		}

		protected override void SetUiFromData() {
			_inputFieldTitle.text = Data.Title;
			_inputFieldIndexOffset.text = Data.IndexOffset.ToString();
			_inputFieldThemes.text = string.Join("\n", Data.Themes);
		}
	}
}
