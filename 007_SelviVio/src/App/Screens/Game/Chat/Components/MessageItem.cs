/*
 * Renders one chat message: the sender's badge plus either its text or, for a location message, a
 * button that asks ChatService to teleport there. Another button asks ChatService to start a
 * message to the sender. Binding a message marks it read and raises notifications-dirty, so unread
 * counters elsewhere update.
 */
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Chat.Components {
	public class MessageItem : MonoBehaviour {
		private const string EmptyText = "\n\n\n";
		
		[SerializeField] private Button _buttonSendMessage;
		[SerializeField] private Button _buttonLocation;
		[SerializeField] private GameObject _messageBackground;
		[SerializeField] private LoadingHelperUi _loadingHelper;
		[SerializeField] private TextMeshProUGUI _textPlayerName;
		[SerializeField] private TextMeshProUGUI _textMessage;
		
		private int _userId;
		private LocationVisibleData _lastLocationMessage;
		
		// ===========================================================================
		// Unity events
		// ===========================================================================

		private void Awake() {
			_buttonSendMessage.onClick.AddListener(SendMessageHandler);
			_buttonLocation.onClick.AddListener(LocationHandler);
		}

		// ===========================================================================
		// Other
		// ===========================================================================

		public void Set(VisibleMessageData message) {
			BadgeUtil.Set(message.SenderUserId, _textPlayerName, null, false, _loadingHelper);
			_userId = message.SenderUserId;
			
			// A message of any other type leaves the item's previous text and button states in
			// place, but it is still marked read.
			if(message is TextVisibleData t) {
				Set(t);
			}
			else if (message is LocationVisibleData l) {
				Set(l);
			}

			MarkAsWasRead(message);
		}

		private void Set(TextVisibleData t) {
			_messageBackground.SetActive(true);
			_buttonLocation.gameObject.SetActive(false);

			// Text wrapped in angle brackets, such as "<sprite=3>" from the emoji picker, is
			// enlarged by +10 with a TextMeshPro size tag.
			if (t.Text.StartsWith("<") && t.Text.EndsWith(">")) {
				_textMessage.text = "<size=+10>" + t.Text + "</size>";
			} else {
				_textMessage.text = t.Text;
			}
		}

		private void Set(LocationVisibleData l) {
			_lastLocationMessage = l;
			_messageBackground.SetActive(false);
			_buttonLocation.gameObject.SetActive(true);
			// A location message has no text, only the button. EmptyText fills the label with
			// three line breaks in place of content.
			_textMessage.text = EmptyText;
		}
		
		private void SendMessageHandler() {
			ChatService.DispatchWantSendMessage(_userId);
		}
		
		private void LocationHandler() {
			ChatService.DispatchWantTeleport(_lastLocationMessage);
		}
		
		private static void MarkAsWasRead(VisibleMessageData message) {
			message.MarkAsRead();
			ChatService.DispatchNotificationsDirty();
		}
	}
}
