/*
 * Adds a show/hide toggle to a password field. The button flips the current state, and SetState
 * sets it directly. UpdateByState then applies the state to the field and swaps the button sprite.
 * The hidden state uses password masking with an editable field. The shown state uses plain text
 * with a read-only field and hidden mobile input. The text typed so far is kept across each
 * switch.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Components
{
	public class PasswordVisibleInputField : MonoBehaviour
	{
		public enum State
		{
			Invisible,
			Visible
		}

		[SerializeField]
		private TMP_InputField _inputField;

		[SerializeField]
		private Button _buttonChangeState;

		[SerializeField]
		private Image _imageChangeStateButton;

		[SerializeField]
		private Sprite _spriteVisibleState;

		[SerializeField]
		private Sprite _spriteInvisibleState;

		/// <summary>
		/// Starts as Invisible, the enum default, so Start applies the masked password mode.
		/// </summary>
		private State _currentState;

		public string Value
		{
			get => _inputField.text;
			set => _inputField.text = value;
		}

		private void Start()
		{
			UpdateByState();

			_buttonChangeState.onClick.AddListener(OnButtonChangeStateClicked);
		}

		public void SetState(State state)
		{
			// Returns early when the state is unchanged, so the text is not cleared and rewritten
			// for nothing.
			if (state == _currentState) return;

			_currentState = state;
			UpdateByState();
		}

		private void OnButtonChangeStateClicked()
		{
			_currentState = _currentState == State.Visible
				? State.Invisible
				: State.Visible;

			UpdateByState();
		}

		private void UpdateByState()
		{
			// Saves the text, empties the field, then writes the text back after the mode change,
			// so the same value is set again under the new content type.
			string originalText = _inputField.text;
			_inputField.text = string.Empty;

			switch (_currentState)
			{
				case State.Invisible:
					_inputField.readOnly = false;
					_inputField.shouldHideMobileInput = false;
					_inputField.contentType = TMP_InputField.ContentType.Password;
					_imageChangeStateButton.sprite = _spriteInvisibleState;
					break;

				case State.Visible:
					_inputField.readOnly = true;
					_inputField.shouldHideMobileInput = true;
					_inputField.contentType = TMP_InputField.ContentType.Standard;
					_imageChangeStateButton.sprite = _spriteVisibleState;
					break;
			}

			_inputField.text = originalText;
		}
	}
}
