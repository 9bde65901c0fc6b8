/*
 * Editor for the figure-colour poll, whose only input is the delay before. Send parses it into
 * Data and sends the activity to the server, and SetUiFromData writes it back as text.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Settings {
	public class FigureColorPollSettingsItem : BaseSettingsItem<FigureColorSettingsData> {
		[SerializeField] private TMP_InputField _inputFieldDelayBefore	= null;

		protected override void Send(Action onSuccess) {
			Data.DelayBefore = int.Parse(_inputFieldDelayBefore.text);

			CommunicationSystem.SendServerActivity(Data, onSuccess);
		}

		protected override void SetUiFromData() {
			_inputFieldDelayBefore.text = Data.DelayBefore.ToString();
		}
	}
}
