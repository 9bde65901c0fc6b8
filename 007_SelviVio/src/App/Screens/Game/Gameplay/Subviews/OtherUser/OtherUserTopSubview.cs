/*
 * Shows a panel for another user that offers to send them a message and, depending on both users'
 * voice chat state, a voice chat button. Show stores the user id and works out the voice action
 * once. It then sets the tip text and the button's visibility from that action. A later click acts
 * on the stored action through the callback passed to MicrophoneUtil.TryRequest, so a state change
 * after Show is not reflected. The panel hides itself after a message or voice action, or when the
 * shown user stops being observed. The stored id is also exposed through IUserIdProvider.
 */
using SelviVio.App.Model.Players;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Interfaces;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Systems.Communication;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser
{
	public class OtherUserTopSubview: BaseTopSubview, IUserIdProvider
	{
		[SerializeField] private LoadingHelperUi		 _loadingHelper;
		[SerializeField] private Button      			 _buttonSendMessage;
		[SerializeField] private Button      			 _buttonVoiceChat;
		[SerializeField] private TextProLocalizer		 _textVoiceTip;
		[SerializeField] private TextMeshProUGUI  		 _textName;

		private int              _userId;
		private VoiceAction      _voiceAction;

		int IUserIdProvider.UserId => _userId;

		public void Show(int userId)
		{
			_userId      = userId;
			_voiceAction = DeterminateVoiceAction();
			
			// Only RequestInviteToVoice gets the join wording. ProposeVoice, InviteToVoice and
			// None all get the invite wording, though with None the button is hidden anyway.
			_textVoiceTip.ChangeId(_voiceAction == VoiceAction.RequestInviteToVoice ? "JoinVoiceChat" : "InviteVoiceChat");
			
			_buttonVoiceChat.gameObject.SetActive(_voiceAction != VoiceAction.None);
			gameObject              	.SetActive(true);
			
			BadgeUtil.Set(_userId, _textName, null, false, _loadingHelper);
		}

		protected override void Awake()
		{
			base.Awake();
			
			_buttonSendMessage.onClick.AddListener(SendMessageClickHandler);
			_buttonVoiceChat  .onClick.AddListener(VoiceChatClickHandler);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			
			PlayersModel.OnOtherObservedRemoved += OtherObservedRemovedHandler;
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			
			PlayersModel.OnOtherObservedRemoved -= OtherObservedRemovedHandler;
		}

		/// <summary>
		/// Checks run in order. Being in a voice zone yields None whatever the chat states are. The
		/// local and remote chat states then pick an action, and when both users are already in
		/// voice chat the result falls through to None.
		/// </summary>
		private VoiceAction DeterminateVoiceAction()
		{
			if (VoiceService.IsInVoiceZone)
			{
				return VoiceAction.None;
			}
			else if (VoiceService.IsNotInVoiceChat && UsersModel.IsNotInVoiceChat(_userId))
			{
				return VoiceAction.ProposeVoice;
			}
			else if (VoiceService.IsInVoiceChat && UsersModel.IsNotInVoiceChat(_userId))
			{
				return VoiceAction.InviteToVoice;
			}
			else if (VoiceService.IsNotInVoiceChat && UsersModel.IsInVoiceChat(_userId))
			{
				return VoiceAction.RequestInviteToVoice;
			}
			else
			{
				return VoiceAction.None;
			}
		}


		/// <summary>
		/// Removals of other users are ignored, so only the shown user's removal closes the panel.
		/// </summary>
		private void OtherObservedRemovedHandler(int userId)
		{
			if (_userId == userId)
			{
				Hide();				
			}
		}
		
		private void SendMessageClickHandler()
		{
			ChatService.DispatchWantSendMessage(_userId);
			
			Hide();
		}
		
		private void VoiceChatClickHandler()
		{
			MicrophoneUtil.TryRequest(ProcessVoiceActionAndHide, null);
		}
		
		private void ProcessVoiceActionAndHide()
		{
			// Each action case jumps to the None case with goto, so every valid action ends by
			// hiding the panel, and None just hides.
			switch (_voiceAction)
			{
				case VoiceAction.ProposeVoice:
					CommunicationSystem.ProposeVoice(_userId);
					goto case VoiceAction.None;
				case VoiceAction.InviteToVoice:
					CommunicationSystem.InviteToVoice(_userId);
					goto case VoiceAction.None;
				case VoiceAction.RequestInviteToVoice:
					CommunicationSystem.RequestInviteToVoice(_userId);
					goto case VoiceAction.None;
				case VoiceAction.None:
					Hide();					
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private enum VoiceAction 
		{ 
			None, 
			ProposeVoice,
			InviteToVoice,
			RequestInviteToVoice
		}
	}
}
