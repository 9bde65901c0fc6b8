/*
 * Answer row that works either as a button or as a toggle. Set picks the mode, shows the answer
 * through a localization id, resets the toggle to off and stores both callbacks. Button clicks
 * report Index, while toggle changes call the toggle handler with no arguments, so callers read
 * IsOn themselves.
 */
using SelviVio.Core.Modules.Localization.Components.Localizers;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Common {
	public class TextAnswerItem : MonoBehaviour {
		[SerializeField] private TextProLocalizer	_text	= null;
		[SerializeField] private Button				_button	= null;
		[SerializeField] private Toggle				_toggle	= null;

		private Action<int> _buttonHandler = delegate { };
		private Action _toggleHandler = delegate { };

		public int Index { get; private set; }

		public bool IsOn => _toggle.isOn;

		public void Set(string answer, int index, bool isToggle, bool canToggle, Action<int> buttonHandler, Action toggleHandler) {
			_text.ChangeId(answer);
			Index = index;
			_toggle.gameObject.SetActive(isToggle);
			_button.interactable = !isToggle;
			// Setting isOn raises onValueChanged when the value changes, and at this point the
			// previously stored toggle handler is still in place.
			_toggle.isOn = false;
			_toggle.interactable = canToggle;
			_buttonHandler = buttonHandler;
			_toggleHandler = toggleHandler;
		}

		/// <summary>
		/// This goes through isOn, so a change also raises onValueChanged and calls the toggle
		/// handler.
		/// </summary>
		public void SetToggleState(bool isOn) {
			_toggle.isOn = isOn;
		}

		private void Awake() {
			_button.onClick.AddListener(ButtonClickHandler);
			_toggle.onValueChanged.AddListener(ToggleValueHandler);
		}

		private void ButtonClickHandler() {
			_buttonHandler?.Invoke(Index);
		}

		private void ToggleValueHandler(bool value) {
			_toggleHandler?.Invoke();
		}
	}
}
