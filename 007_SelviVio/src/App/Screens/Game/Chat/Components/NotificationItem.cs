/*
 * A transient popup for one incoming chat message. Set fades it in and shows the sender badge, the
 * channel name for public channels and a message preview. It then starts a timer that fades the
 * popup out after AutoHideTime seconds and asks its owner to deactivate it. Tapping the popup
 * selects the message's channel in ChatService and calls the tap callback.
 */
using System;
using DG.Tweening;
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
	public class NotificationItem : MonoBehaviour {
		private const float FadeTime = .5f;
		private const float AutoHideTime = 3f;
		
		[SerializeField] private CanvasGroup _canvasGroup;
		[SerializeField] private Button _buttonNotification;
		[SerializeField] private TextMeshProUGUI _textName;
		[SerializeField] private TextMeshProUGUI _textChannel;
		[SerializeField] private TextMeshProUGUI _textMessage;
		[SerializeField] private LoadingHelperUi _loadingHelper;
		
		private VisibleChannel _channel;
		private Action<NotificationItem> _wantDeactivateHandler;
		private Action _tapHandler;
		
		public void Set(VisibleChannel channel, VisibleMessageData data, Action<NotificationItem> wantDeactivateHandler, Action tapHandler) {
			_channel = channel;
			_wantDeactivateHandler = wantDeactivateHandler;
			_tapHandler = tapHandler;
			
			_textChannel.text = channel.IsPublic ? channel.ShownName : string.Empty;
			
			// Killing running tweens first keeps a fade from an earlier use of this pooled item
			// from running over the new fade-in.
			_canvasGroup.DOKill();
			_canvasGroup.DOFade(1, FadeTime);
			BadgeUtil.Set(data.SenderUserId, _textName, null, false, _loadingHelper);
			MessageUtil.SetPreview(data, _textMessage);

			// With FadeTime 0.5 and AutoHideTime 3, the popup is fully shown from 0.5 s to 3 s
			// after Set, and the deactivate callback fires at about 3.5 s.
			CoroutinesUtil.CallAfter(AutoHideTime, this, HideByFade);
		}
		
		// ===========================================================================
		// Unity events
		// ===========================================================================

		private void Awake() {
			_buttonNotification.onClick.AddListener(ButtonHandler);
		}

		// ===========================================================================
		// Other
		// ===========================================================================

		private void ButtonHandler() {
			ChatService.SelectChannel(_channel);
			_tapHandler?.Invoke();
		}

		private void HideByFade() {
			_canvasGroup.DOKill();
			_canvasGroup.DOFade(0, FadeTime).OnComplete(() => {
				_wantDeactivateHandler?.Invoke(this);
			});
		}
	}
}
