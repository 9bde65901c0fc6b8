/*
 * Switches the chat screen's subviews (channel list, message list, send box and channel creation)
 * in response to events from the subviews and from ChatService, and runs the teleport-to-sender
 * flow. All handlers are subscribed in OnEnable and removed in OnDisable, so a disabled screen
 * reacts to nothing. For a teleport, WantTeleportHandler stores the location data, clears any
 * earlier reply, sends a hidden private location request and shows a loading popup.
 * LocationResponseHandler stores any reply that arrives, and LocationSearchingHandler, passed to
 * that popup, teleports to the replied room and area or falls back to the defaults in the stored
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;
using SelviVio.App.Modules.Character;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Game.Chat.Subviews;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Libs.InputLib.Modules.Input;

namespace SelviVio.App.Screens.Game.Chat
{
    public class ChatScreen : BaseGameScreen
    {
        // -------------- Constants --------------
        private const float SearchLocationTime = 2.5f;

        // -------------- Fields --------------
        [SerializeField] private NotificationsSubview _notificationsSubview;
        [SerializeField] private ChannelsSubview _channelsSubview;
        [SerializeField] private MessagesSubview _messagesSubview;
        [SerializeField] private SendMessageSubview _sendMessageSubview;
        [SerializeField] private CreateChannelSubview _createChannelSubview;
        private List<GameObject> _chatSubviews;

        private LocationResponseData _lastLocationResponse;
        private LocationVisibleData _lastLocationData;

        // ---------------------------- Initialize ----------------------------
        private void Awake()
        {
            // Built in Awake from the serialized references, so it is ready before the first
            // OnEnable. The notifications subview is left out, so HideSubviews never hides it and
            // the show/hide toggle stays reachable.
            _chatSubviews = new List<GameObject>
            {
                _channelsSubview.gameObject,
                _messagesSubview.gameObject,
                _sendMessageSubview.gameObject,
                _createChannelSubview.gameObject,
            };
        }

        // ---------------------------- Unity lifecycle ----------------------------
        private void OnEnable()
        {
            // Must mirror RemoveHandlers exactly; any subscription added here without a matching
            // removal keeps firing on this screen after it is disabled.
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        // ---------------------------- Handlers ----------------------------
        private void AddHandlers()
        {
            _notificationsSubview.OnWantShowHideChat += ShowHideChatHandler;
            _messagesSubview.OnWantSendSubview += WantSendSubviewHandler;
            _messagesSubview.OnWantChannelsSubview += WantChannelsSubviewHandler;
            _messagesSubview.OnHide += MessagesSubviewHideHandler;
            
            _channelsSubview.OnWantCreateChannelSubview += WantCreateChannelSubviewHandler;
            _channelsSubview.OnHide += ChannelsSubviewHideHandler;
            
            _createChannelSubview.OnHide += CreateChannelSubviewHideHandler;

            ChatService.DataEvents.AddHandler<LocationResponseData>(LocationResponseHandler);
            ChatService.OnWantSendMessage += WantSendMessageHandler;
            ChatService.OnWantTeleport += WantTeleportHandler;
        }

        private void RemoveHandlers()
        {
            _notificationsSubview.OnWantShowHideChat -= ShowHideChatHandler;
            _messagesSubview.OnWantSendSubview -= WantSendSubviewHandler;
            _messagesSubview.OnWantChannelsSubview -= WantChannelsSubviewHandler;
            _messagesSubview.OnHide -= MessagesSubviewHideHandler;
            
            _channelsSubview.OnWantCreateChannelSubview -= WantCreateChannelSubviewHandler;
            _channelsSubview.OnHide -= ChannelsSubviewHideHandler;
            
            _createChannelSubview.OnHide -= CreateChannelSubviewHideHandler;
            
            ChatService.DataEvents.RemoveHandler<LocationResponseData>(LocationResponseHandler);
            ChatService.OnWantSendMessage -= WantSendMessageHandler;
            ChatService.OnWantTeleport -= WantTeleportHandler;
        }

        private void ShowHideChatHandler()
        {
            // Entering HUD UI mode opens the message list without the send box; any other mode
            // closes every chat subview.
            if (InputModule.IsHudUiMode)
            {
                ShowMessagesSubview();
            }
            else
            {
                HideSubviews();
            }
        }

        private void WantSendSubviewHandler()
        {
            // Only enables the send box; the message list stays as it is.
            GameObjectUtil.ChangeStateIfNeed(_sendMessageSubview.gameObject, true);
        }

        private void WantChannelsSubviewHandler()
        {
            HideSubviews();
            GameObjectUtil.ChangeStateIfNeed(_channelsSubview.gameObject, true);
        }

        private void MessagesSubviewHideHandler()
        {
            // The send box belongs to the message list, so it is closed whenever the list hides.
            GameObjectUtil.ChangeStateIfNeed(_sendMessageSubview.gameObject, false);
        }

        private void WantCreateChannelSubviewHandler()
        {
            HideSubviews();
            GameObjectUtil.ChangeStateIfNeed(_createChannelSubview.gameObject, true);
        }

        private void ChannelsSubviewHideHandler()
        {
            // Closing the channel list returns to the message list, with the send box off.
            ShowMessagesSubview();
        }

        private void CreateChannelSubviewHideHandler()
        {
            // Closing channel creation goes back to the channel list rather than to the messages.
            HideSubviews();
            GameObjectUtil.ChangeStateIfNeed(_channelsSubview.gameObject, true);
        }

        private void WantSendMessageHandler(int userId)
        {
            // The private channel is looked up, added and selected before the message list is
            // enabled, here with the send box shown.
            SelectChannelFor(userId);
            ShowMessagesSubview(true);
        }

        private void WantTeleportHandler(LocationVisibleData data)
        {
            _lastLocationData = data;
            // Cleared so a reply left over from an earlier search cannot decide where this
            // teleport goes.
            _lastLocationResponse = null;
            ChatService.SendHiddenPrivate(data.SenderUserId, LocationRequestData.Instance);
            Loading.Show("cmn.Searching...", SearchLocationTime, LocationSearchingHandler, LoadingPopupSubview.Mode.Transparent);
        }

        private void LocationResponseHandler(LocationResponseData data)
        {
            _lastLocationResponse = data;
        }

        private void LocationSearchingHandler()
        {
            // If no reply has arrived by the time loading ends, _lastLocationResponse is still
            // null, so both room and area come from the defaults of the data given to
            // WantTeleportHandler.
            var roomId = _lastLocationResponse?.CurrentRoomId ?? _lastLocationData.DefaultRoomId;
            var areaIndex = _lastLocationResponse?.CurrentAreaIndex ?? _lastLocationData.DefaultAreaIndex;
            CharacterModule.TeleportMe(roomId, areaIndex);
        }
        
        // ---------------------------- Private methods ----------------------------
        private void ShowMessagesSubview(bool showSend = false)
        {
            HideSubviews();
            GameObjectUtil.ChangeStateIfNeed(_messagesSubview.gameObject, true);
            GameObjectUtil.ChangeStateIfNeed(_sendMessageSubview.gameObject, showSend);
        }

        private void HideSubviews()
        {
            // Turns off every subview in _chatSubviews; callers then enable the one they want.
            GameObjectUtil.SetState(_chatSubviews, false);
        }

        /// <summary>
        /// Gets the private channel for the user, adds it to the visible channels only if it is not
        /// there yet, then selects it.
        /// </summary>
        private static void SelectChannelFor(int userId)
        {
            var channel = ChatService.GetVisibleChannelForPrivate(userId);
            ChatService.AddVisibleChannelForPrivateIfNotYet(channel);
            ChatService.SelectChannel(channel);
        }
    }
}
