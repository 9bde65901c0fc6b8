/*
 * Editor for diagram poll settings: the question, the answers one per line and the shared
 * diagram/table fields, all written to Data and sent to the server on Send.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Settings {
	public class DiagramPollSettingsItem : BaseDiagramTableSettingsItem<DiagramPollSettingsData>  {
		[SerializeField] private TMP_InputField _inputFieldQuestion	= null;
		[SerializeField] private TMP_InputField _inputFieldAnswers	= null;

		protected override void Send(Action onSuccess) {
			Data.Question = _inputFieldQuestion.text;
			// Each line becomes one answer, so a trailing newline adds an empty last answer;
			// SetUiFromData joins them back with the same separator.
			Data.Answers = _inputFieldAnswers.text.Split('\n');
			SetDataFromInputs();
			CommunicationSystem.SendServerActivity(Data, onSuccess);
		}

		protected override void SetUiFromData() {
			_inputFieldQuestion.text = Data.Question;
			_inputFieldAnswers.text = string.Join("\n", Data.Answers);
			SetInputsFromData();
		}
	}
}
