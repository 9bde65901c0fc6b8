/*
 * HUD part that shows the total unread chat count and pops up a notification for new visible
 * messages. The count refreshes on enable and on every ChatService.OnNotificationsDirty, and new
 * messages arrive through OnVisibleMessageAdded. At most one popup is shown at a time. A new
 * message, a popup's own fade-out and any open or close of the chat all return existing popups to
 * the pool. The chat button, the C key and tapping a popup each raise OnWantShowHideChat.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Game.Chat.Components;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using SelviVio.Libs.InputLib.Modules.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Patterns.Pool;

namespace SelviVio.App.Screens.Game.Chat.Subviews {
	public class NotificationsSubview : BaseHudSubview {
		/// <summary>
		/// Starting with an empty handler lets the event be invoked without a null check.
		/// </summary>
		public event Action OnWantShowHideChat = () => {};

		private readonly Pool<NotificationItem> _notificationItemsPool = new Pool<NotificationItem>();
		private readonly List<NotificationItem> _notificationItems = new List<NotificationItem>();
		
		[SerializeField] private Transform _transformNotificationsContainer;
		[SerializeField] private NotificationItem _notificationItemPrefab;
		[SerializeField] private Button _buttonChat;
		[SerializeField] private TextMeshProUGUI _textNotificationsValue;
		[SerializeField] private GameObject _gameObjectNotificationsCircle;
		
		private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>();

		
		// ===========================================================================
		// Unity events
		// ===========================================================================

		protected override void Awake() {
			base.Awake();
			
			_buttonChat.onClick.AddListener(DispatchWantShowHideChat);
			_notificationItemsPool.Init(_notificationItemPrefab, _transformNotificationsContainer);
		}

		protected override void OnEnable() {
			base.OnEnable();
			
			UpdateNotificationsValue();
			
			ChatService.OnNotificationsDirty += UpdateNotificationsValue;
			ChatService.OnVisibleMessageAdded += HandleMessageAdded;
		}

		protected override void OnDisable() {
			base.OnDisable();
			
			ChatService.OnNotificationsDirty -= UpdateNotificationsValue;
			ChatService.OnVisibleMessageAdded -= HandleMessageAdded;
			
			// Popups still on screen go back to the pool, so none remain when the subview is
			// enabled again.
			PoolUtil.DeactivateAndClear(_notificationItems, _notificationItemsPool);
		}

		protected override void Update() {
			// The C key is ignored in any input mode other than HUD or middle UI.
			if (InputModule.IsHudOrMiddleUiMode) {
				ProcessKeysInput();
			}
		}
		
		// ===========================================================================
		// Other
		// ===========================================================================

		protected override void ProcessKeysInput() {
			if (Input.GetKeyDown(KeyCode.C)) {
				DispatchWantShowHideChat();
			}
		}
		
		private void UpdateNotificationsValue() {
			int numNonReadMessages = ChatService.GetNumTotalNonReadMessages();
						
			_textNotificationsValue.text = numNonReadMessages.ToString();
			_gameObjectNotificationsCircle.SetActive(numNonReadMessages > 0);
		}
		
		private void HandleMessageAdded(VisibleChannel channel, VisibleMessageData data) {
			// Messages of sanctioned senders are not shown.
			if (GameSettings.ShowChatNotifications && InputModule.IsHudUiMode && ChatService.IsNotUnderSanctions(data)) {
				DeactivateAll();
				AddItem(channel, data);
			}
		}
		
		private void AddItem(VisibleChannel channel, VisibleMessageData data) {
			NotificationItem itemInstance = _notificationItemsPool.CreateOrActivate();
			
			itemInstance.Set(channel, data, WantDeactivateHandler, DispatchWantShowHideChat);
			itemInstance.transform.SetAsLastSibling();

			_notificationItems.Add(itemInstance);
		}
		
		/// <summary>
		/// The item argument is not needed, since clearing all popups removes the single one shown.
		/// </summary>
		private void WantDeactivateHandler(NotificationItem item) {
			DeactivateAll();
		}

		private void DeactivateAll() {
			PoolUtil.DeactivateAndClear(_notificationItems, _notificationItemsPool);
		}
		
		/// <summary>
		/// Popups are cleared before the event is raised, whether the chat is about to open or
		/// close.
		/// </summary>
		private void DispatchWantShowHideChat() {
			DeactivateAll();
			OnWantShowHideChat();
		}
	}
}
