/*
 * Editor for table poll settings: it adds NumInTable to the shared diagram/table fields and parses
 * every number before sending Data to the server.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Settings {
	public class TablePollSettingsItem : BaseDiagramTableSettingsItem<TablePollSettingsData>  {
		[SerializeField] private TMP_InputField _inputFieldNumInTable = null;

		protected override void Send(Action onSuccess) {
			// NumInTable caps the rows TableVisualizerItem displays.
			Data.NumInTable = int.Parse(_inputFieldNumInTable.text);
			SetDataFromInputs();
			CommunicationSystem.SendServerActivity(Data, onSuccess);
		}

		protected override void SetUiFromData() {
			_inputFieldNumInTable.text = Data.NumInTable.ToString();
			SetInputsFromData();
		}
	}
}
