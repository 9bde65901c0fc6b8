/*
 * Shared editor inputs for diagram and table poll settings. Two methods copy the multi-select
 * flag, the delay before and the question time limit between Data and the UI. Subclasses call them
 * from their own SetUiFromData and Send.
 */
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Settings {
	public abstract class BaseDiagramTableSettingsItem<T> : BaseSettingsItem<T> where T : BaseDiagramTableSettingsData, new() {
		[SerializeField] protected Toggle			_toggleCanSelectMany		= null;
		[SerializeField] protected TMP_InputField	_inputFieldDelayBefore		= null;
		[SerializeField] protected TMP_InputField	_inputFieldQuestionTimeLimit= null;

		protected void SetInputsFromData() {
			_toggleCanSelectMany.isOn = Data.CanSelectMany;
			_inputFieldDelayBefore.text = Data.DelayBefore.ToString();
			_inputFieldQuestionTimeLimit.text = Data.QuestionTimeLimit.ToString();
		}

		protected void SetDataFromInputs() {
			Data.CanSelectMany = _toggleCanSelectMany.isOn;
			// int.Parse throws on empty or non-numeric text, which aborts the calling Send before
			// SendServerActivity.
			Data.DelayBefore = int.Parse(_inputFieldDelayBefore.text);
			Data.QuestionTimeLimit = int.Parse(_inputFieldQuestionTimeLimit.text);
		}
	}
}
