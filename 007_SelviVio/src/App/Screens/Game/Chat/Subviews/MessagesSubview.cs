/*
 * Shows the messages of the channel that ChatService has selected as pooled items in a scroll
 * view, plus a private or public badge for that channel. On enable, on a selection change and on
 * sanctions data, it drops every item, rebuilds the list from ChatService while skipping messages
 * under sanctions, and scrolls to the end. New messages for the selected channel are appended, and
 * the view follows them only when it is already near the bottom. A removal event for that channel
 * clears the view. The item count is capped at ChatService's message count for the channel by
 * trimming from the front, and two buttons only raise events for an owner to switch subviews.
 */
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using SelviVio.App.Screens.Game.Chat.Components;
using SelviVio.App.Screens.Common.Utils;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.UILib.Utils;

namespace SelviVio.App.Screens.Game.Chat.Subviews
{
    public class MessagesSubview : BaseMiddleSubview
    {
        public event System.Action OnWantSendSubview = () => { };
        public event System.Action OnWantChannelsSubview = () => { };
        
        /// <summary>
        /// A ScrollRect's vertical normalized position is 0 at the bottom, so a value below 0.2
        /// means the view is in the lowest fifth. At 0.1 a new message pulls the view down, while
        /// at 0.5, where older messages are being read, it stays put.
        /// </summary>
        private const float MaxPositionToApplyScroll = 0.2f;
        
        [SerializeField] private UnityEngine.UI.ScrollRect _scrollRect = null;
        [SerializeField] private MessageItem _messageItemPrefab = null;
        [SerializeField] private UnityEngine.UI.Button _buttonMessage = null;
        [SerializeField] private UnityEngine.UI.Button _buttonChannels = null;
        [SerializeField] private LoadingHelperUi _loadingHelper = null;
        [SerializeField] private GameObject _gameObjectPrivate = null;
        [SerializeField] private GameObject _gameObjectPublic = null;
        [SerializeField] private TextMeshProUGUI _textNameShort = null;

        private readonly Pool<MessageItem> _messageItemsPool = new Pool<MessageItem>();
        private readonly System.Collections.Generic.List<MessageItem> _messageItems = new System.Collections.Generic.List<MessageItem>();
        
        /// <summary>
        /// Cached so that event handlers can compare with == the channel they receive; UpdateAvatar
        /// and CreateLastMessagesIfCan do nothing while it is null.
        /// </summary>
        private VisibleChannel SelectedChannel { get; set; }
        

        protected override void Awake()
        {
            base.Awake();
            InitPoolIfNotYet();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs before subscribing, because messages and selection may have changed while the
            // handlers were off.
            HandleSelectedChannel();
            AddHandlers();
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }
        
        private void InitPoolIfNotYet()
        {
            _messageItemsPool.InitIfNotYet(_messageItemPrefab, _scrollRect.content);
        }
        
        private void AddHandlers()
        {
            _buttonMessage.onClick.AddListener(MessageClickHandler);
            _buttonChannels.onClick.AddListener(ChannelsClickHandler);

            ChatService.OnSelectedChannelChanged += HandleSelectedChannel;
            ChatService.OnMessagesRemoved += MessagesRemovedHandler;
            ChatService.OnVisibleMessageAdded += MessageAddedHandler;
            SharedModel.DataEvents.AddHandler<SanctionsData>(SanctionsHandler);
        }

        private void RemoveHandlers()
        {
            _buttonMessage.onClick.RemoveListener(MessageClickHandler);
            _buttonChannels.onClick.RemoveListener(ChannelsClickHandler);
            
            ChatService.OnSelectedChannelChanged -= HandleSelectedChannel;
            ChatService.OnMessagesRemoved -= MessagesRemovedHandler;
            ChatService.OnVisibleMessageAdded -= MessageAddedHandler;
            SharedModel.DataEvents.RemoveHandler<SanctionsData>(SanctionsHandler);
        }
        
        private void MessageClickHandler() => OnWantSendSubview.Invoke();

        private void ChannelsClickHandler() => OnWantChannelsSubview.Invoke();

        private void MessageAddedHandler(VisibleChannel channel, VisibleMessageData message)
        {
            // Messages for any other channel are ignored; they are shown when that channel is
            // selected and the list is rebuilt.
            if (SelectedChannel == channel)
            {
                AddItemIfCan(message);
                MoveScrollToEndIfNearEnd();
            }
        }

        private void MessagesRemovedHandler(VisibleChannel channel)
        {
            if (SelectedChannel == channel)
            {
                // Only clears the items; nothing is rebuilt until the next selection change,
                // sanctions update or enable.
                DeactivateAllMessages();
            }
        }

        private void HandleSelectedChannel()
        {
            UpdateSelectedChannel();
            RecreateMessages();
            UpdateAvatar();
        }

        /// <summary>
        /// The data argument is unused, and a full rebuild re-runs the sanctions filter on every
        /// message of the channel.
        /// </summary>
        private void SanctionsHandler(SanctionsData data)
        {
            RecreateMessages();
        }

        private void UpdateSelectedChannel()
        {
            SelectedChannel = ChatService.GetSelectedChannel();
        }

        private void RecreateMessages()
        {
            // Called again here because the event handlers can also reach a rebuild; the pool's
            // IfNotYet form makes the repeat call harmless.
            InitPoolIfNotYet();
            DeactivateAllMessages();
            CreateLastMessagesIfCan();
        }

        private void UpdateAvatar()
        {
            if (SelectedChannel != null)
            {
                _gameObjectPrivate.ChangeStateIfNeed(!SelectedChannel.IsPublic);
                _gameObjectPublic.ChangeStateIfNeed(SelectedChannel.IsPublic);
                BadgeUtil.Set(SelectedChannel, _textNameShort, null, true, _loadingHelper);
            }
        }

        private void DeactivateAllMessages()
        {
            _messageItems.DeactivateAndClear(_messageItemsPool);
        }

        private void CreateLastMessagesIfCan()
        {
            if (SelectedChannel != null)
            {
                CreateLastMessages();
                MoveScrollToEnd();
            }
        }

        private void CreateLastMessages()
        {
            ChatService.GetMessages(SelectedChannel).ForEach(AddItemIfCan);
        }
        
        private void MoveScrollToEndIfNearEnd()
        {
            if (_scrollRect.normalizedPosition.y < MaxPositionToApplyScroll)
            {
                MoveScrollToEnd();
            }
        }

        private void MoveScrollToEnd()
        {
            UiUtil.ScrollAfterFrames(_scrollRect, this, 3);
        }

        private void AddItemIfCan(VisibleMessageData message)
        {
            // The same filter is applied to live messages and to rebuilds, so both paths show the
            // same set.
            if (ChatService.IsNotUnderSanctions(message))
            {
                AddItem(message);
            }
        }

        private void AddItem(VisibleMessageData message)
        {
            MessageItem item = _messageItemsPool.CreateOrActivate();
            item.Set(message);
            item.transform.SetAsLastSibling();
            _messageItems.Add(item);
            RemoveOldMessageIfLimitReached();
        }

        private void RemoveOldMessageIfLimitReached()
        {
            // The items are appended in arrival order, so the oldest are at the front. With a
            // limit of 50 and 53 items, the first 3 are returned to the pool; GetRange copies them
            // before RemoveRange shifts the list.
            int numMessages = ChatService.GetNumMessages(SelectedChannel);
            
            if (_messageItems.Count > numMessages)
            {
                int numToRemove = _messageItems.Count - numMessages;
                _messageItems.GetRange(0, numToRemove).ForEach(_messageItemsPool.Deactivate);
                _messageItems.RemoveRange(0, numToRemove);
            }
        }
    }
}
