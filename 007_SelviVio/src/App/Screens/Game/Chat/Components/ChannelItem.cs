/*
 * One row of the chat channel list, showing the channel name with its badge, a preview of the last
 * message and an unread counter. Set binds the row to a VisibleChannel and a selection callback.
 * The counter and preview are refreshed on enabling and on each ChatService.OnNotificationsDirty
 * while the row is enabled. A selected row shows its highlight and moves to the top of the list.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.App.Screens.Game.Chat.Utils;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Game.Chat.Components {
	public class ChannelItem : MonoBehaviour {
		[SerializeField] private Button _buttonItem;
		[SerializeField] private GameObject _gameObjectSelected;
		[SerializeField] private LoadingHelperUi _loadingHelper;
		[SerializeField] private TextMeshProUGUI _textName;
		[SerializeField] private TextMeshProUGUI _textMessage;
		[SerializeField] private TextMeshProUGUI _textNotificationsValue;
		[SerializeField] private List<GameObject> _gameObjectsNotification = new List<GameObject>();
		
		/// <summary>
		/// Supplied by Set. The button listener added in Awake calls it with this row, and does
		/// nothing before Set has run.
		/// </summary>
		private Action<ChannelItem> _wantSelectHandler;
		public VisibleChannel VisibleChannel { get; private set; }
		
		public void Set(VisibleChannel channel, Action<ChannelItem> wantSelectHandler) {
			VisibleChannel = channel;
			_wantSelectHandler = wantSelectHandler;
			
			UpdatePermanentView();
			UpdateNotificationsView();
		}

		public void SetSelectState(bool isSelected) {
			_gameObjectSelected.SetActive(isSelected);

			if (isSelected) {
				transform.SetAsFirstSibling();
			}
		}

		// ===========================================================================
		// Unity events
		// ===========================================================================

		private void Awake() {
			_buttonItem.onClick.AddListener(() => { _wantSelectHandler?.Invoke(this); });
		}
		
		private void OnEnable() {
			ChatService.OnNotificationsDirty += UpdateNotificationsView;
			// What came while the list was hidden.
			UpdateNotificationsView();
		}

		private void OnDisable() {
			ChatService.OnNotificationsDirty -= UpdateNotificationsView;
		}
		
		// ===========================================================================
		// Other
		// ===========================================================================

		private void UpdatePermanentView() {
			_textName.text = VisibleChannel.ShownName;
			// The preview is cleared here and then filled by UpdateNotificationsView, which Set
			// calls right after this.
			_textMessage.text = string.Empty;
			
			BadgeUtil.Set(VisibleChannel, _textName, null, false, _loadingHelper);
		}

		private void UpdateNotificationsView() {
			// OnEnable can run before Set binds a channel, so the refresh is skipped until then.
			if (VisibleChannel != null) {
				int numNonReadMessages = ChatService.GetNumNonReadMessages(VisibleChannel);
			
				_textNotificationsValue.text = numNonReadMessages.ToString();
				// The notification objects appear only for a positive count, but the number text
				// is written even when it is 0.
				GameObjectUtil.SetState(_gameObjectsNotification, numNonReadMessages > 0);
			
				VisibleMessageData lastMessage = ChatService.GetLastMessage(VisibleChannel);
				MessageUtil.SetPreview(lastMessage, _textMessage);
			}
		}
	}
}
