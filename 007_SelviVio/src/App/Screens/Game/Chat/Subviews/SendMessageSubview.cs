/*
 * Chat input panel. It sends the trimmed input text to the channel selected in ChatService, or
 * sends the current room area as a location message. An emoji panel inserts TextMeshPro sprite
 * tags into the input. Enabling attaches the button listeners, activates the _activatorWhenSend
 * objects, closes the emoji panel and focuses the input on non-mobile platforms; disabling
 * reverses the listeners and the activator.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Components.Activators;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.UILib.Utils;

namespace SelviVio.App.Screens.Game.Chat.Subviews {
	public class SendMessageSubview : BaseTopSubview {
		/// <summary>
		/// Applied as the input field's character limit and again by truncation before sending.
		/// </summary>
		private const int MaxSymbols = 256;
		
		[SerializeField] private ActionGameObjectsActivator _activatorWhenSend;
		[SerializeField] private Button _buttonSend;
		[SerializeField] private Button _buttonLocation;
		[SerializeField] private Button _buttonEmoji;
		[SerializeField] private Button _buttonEmojiBackground;
		[SerializeField] private List<Button> _buttonsEmoji;
		[SerializeField] private TMP_InputField _inputMessage;
		[SerializeField] private GameObject _gameObjectEmojiPanel;

		// ===========================================================================
		// Unity events
		// ===========================================================================

		protected override void Awake() {
			base.Awake();
			InitEmojiHandlers();
			_inputMessage.characterLimit = MaxSymbols;
		}

		protected override void OnEnable() {
			base.OnEnable();
			
			_buttonSend.onClick.AddListener(SendMessageIfNotEmpty);
			_buttonLocation.onClick.AddListener(LocationHandler);
			_buttonEmoji.onClick.AddListener(ShowEmojiPanel);
			
			_activatorWhenSend.PerformActivateDeactivate(true);
			
			HideEmojiPanel();
			SelectInputIfNotMobile();
		}

		protected override void OnDisable() {
			base.OnDisable();
			
			_buttonSend.onClick.RemoveListener(SendMessageIfNotEmpty);
			_buttonLocation.onClick.RemoveListener(LocationHandler);
			_buttonEmoji.onClick.RemoveListener(ShowEmojiPanel);
			
			_activatorWhenSend.PerformActivateDeactivate(false);
		}
		
		// ===========================================================================
		// Other
		// ===========================================================================

		protected override void ProcessKeysInput() {
			base.ProcessKeysInput();
			
			if (Input.GetKeyDown(KeyCode.Return)) {
				HandleEnterKeyDown();
			}
		}

		private void InitEmojiHandlers() {
			_buttonEmoji.onClick.AddListener(ShowEmojiPanel);
			_buttonEmojiBackground.onClick.AddListener(HideEmojiPanel);
			
			for (int i = 0; i < _buttonsEmoji.Count; i++) {
				// Copying the loop index gives each listener its own value. Capturing i directly
				// would make every button use the final count.
				int emojiIndex = i;
				_buttonsEmoji[i].onClick.AddListener(() => {
					AddEmojiOrSend(emojiIndex);
				});
			}
		}

		private void HandleEnterKeyDown() {
			// Ctrl+Enter or Cmd+Enter inserts a line break at the caret instead of sending, then
			// moves the caret to the end of the text.
			if (InputUtil.IsAnyKey(KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftCommand, KeyCode.RightCommand)) {
				_inputMessage.text = _inputMessage.text.Insert(_inputMessage.stringPosition, "\n");
				_inputMessage.MoveTextEnd(false);
				return;
			}
			
			SendMessageIfNotEmpty();
		}

		private void SelectInputIfNotMobile() {
			_inputMessage.SelectAfterFramesIfNotMobile(this);
		}
		
		private void SendMessageIfNotEmpty() {
			string text = _inputMessage.text.Trim();
			VisibleChannel selectedChannel = ChatService.GetSelectedChannel();
			
			if (selectedChannel != null && text.Length > 0) {
				// Example: a 300-character trimmed text is cut to its first 256 characters, and
				// shorter text is sent unchanged.
				text = text.Length <= MaxSymbols ? text : text.Substring(0, MaxSymbols);
				ChatService.SendVisible(selectedChannel, new TextVisibleData { Text = text });
				// The field is cleared and refocused only after a send. With no selected channel
				// or only whitespace, nothing happens and the text stays.
				_inputMessage.text = string.Empty;
				SelectInputIfNotMobile();
			}
		}

		private void ShowEmojiPanel() {
			ShowHideEmojiPanel(true);
		}
		
		private void HideEmojiPanel() {
			ShowHideEmojiPanel(false);
		}
		
		private void ShowHideEmojiPanel(bool toShow) {
			_gameObjectEmojiPanel.gameObject.SetActive(toShow);
		}

		private void AddEmojiOrSend(int emojiIndex) {
			string spriteString = $"<sprite={emojiIndex}>";
			
			_inputMessage.text += spriteString;

			// An emoji sends at once when it is the whole message; for example, picking emoji 2 in
			// an empty field sends "<sprite=2>". On mobile builds, every pick sends the field with
			// the emoji appended.
			if (_inputMessage.text.Length == spriteString.Length || ApplicationUtil.IsMobileCompilationPlatform) {
				HideEmojiPanel();
				SendMessageIfNotEmpty();
			}
		}
		
		private static void LocationHandler() {
			VisibleChannel selectedChannel = ChatService.GetSelectedChannel();
			// The room area is read before the channel check, and the message carries only its
			// room id and area index.
			RoomAreaData roomAreaData = UsersModel.CurrentRoomArea;
			
			if (selectedChannel != null) {
				LocationVisibleData locationVisibleData = new LocationVisibleData {
					DefaultRoomId = roomAreaData.RoomId,
					DefaultAreaIndex = roomAreaData.AreaIndex
				};
				ChatService.SendVisible(selectedChannel, locationVisibleData);
			}
		}
	}
}
