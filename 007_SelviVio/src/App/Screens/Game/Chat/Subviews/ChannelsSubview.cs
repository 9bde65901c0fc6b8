/*
 * Shows the chat channels that ChatService reports as visible as pooled items in a main scroll
 * view, with a second pooled list that replaces the main one while the search text is non-empty.
 * Awake prepares both pools and fills the main list. Each OnEnable reconciles that list with
 * ChatService before subscribing to button, search and ChatService events, which OnDisable removes
 * again. Search text copies matching main items into the search list, and a successful user search
 * adds that user's private channel there. Most changes end by re-marking which items hold the
 * channel ChatService has selected, and picking an item selects its channel and hides the popup.
 */
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Common.Components;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.App.Screens.Game.Chat.Components;

namespace SelviVio.App.Screens.Game.Chat.Subviews
{
    public class ChannelsSubview : BasePopupSubview
    {
        /// <summary>
        /// Starts with an empty handler, so CreateChannelClickHandler can raise it without a null
        /// check while no owner has subscribed.
        /// </summary>
        public event System.Action OnWantCreateChannelSubview = () => { };
        
        [SerializeField] private UnityEngine.UI.ScrollRect _scrollRectItems = null;
        [SerializeField] private SearchPerformer _searchPerformer = null;
        [SerializeField] private UnityEngine.UI.Button _buttonHideSearch = null;
        [SerializeField] private UnityEngine.UI.Button _buttonCreateChannel = null;
        [SerializeField] private ChannelItem _channelItemPrefab = null;
        [SerializeField] private UnityEngine.UI.ScrollRect _scrollRectItemsSearch = null;
        
        /// <summary>
        /// Each list holds the active items taken from the pool beside it, and an item must go back
        /// to that same pool. The two pools are initialised with different scroll contents, and
        /// search items are separate objects bound to the same channels as main items.
        /// </summary>
        private readonly Pool<ChannelItem> _channelItemsPool = new Pool<ChannelItem>();
        private readonly Pool<ChannelItem> _channelItemsSearchPool = new Pool<ChannelItem>();
        private readonly System.Collections.Generic.List<ChannelItem> _channelItems = new System.Collections.Generic.List<ChannelItem>();
        private readonly System.Collections.Generic.List<ChannelItem> _channelItemsSearch = new System.Collections.Generic.List<ChannelItem>();


        protected override void Awake()
        {
            base.Awake();
            InitPools();
            // Fills the main list once at start, and the OnEnable that follows runs the same
            // check, so it adds nothing already present.
            AddItemsIfNotYet();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Handlers are off while the view is disabled, so the list is first reconciled with
            // ChatService to catch channels added, removed or reselected in the meantime, and only
            // then do live events take over.
            UpdateItems();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }


        private void InitPools()
        {
            _channelItemsPool.Init(_channelItemPrefab, _scrollRectItems.content);
            _channelItemsSearchPool.Init(_channelItemPrefab, _scrollRectItemsSearch.content);
        }

        private void UpdateItems()
        {
            RemoveNonExistentItems();
            AddItemsIfNotYet();
            UpdateSelectStates();
        }

        private void AddHandlers()
        {
            // The listener is a method that raises the event on each click, so subscribers added
            // to this event later are reached by the button too.
            _buttonCreateChannel.onClick.AddListener(CreateChannelClickHandler);
            _buttonHideSearch.onClick.AddListener(_searchPerformer.ResetSearch);
            _searchPerformer.OnSearchValueChanged += SearchValueChangedHandler;
            _searchPerformer.OnSearchSuccess += SearchSuccessHandler;
            ChatService.OnSelectedChannelChanged += UpdateSelectStates;
            ChatService.OnVisibleChannelAdded += HandleVisibleChannelAdded;
            ChatService.OnVisibleChannelRemoved += HandleVisibleChannelRemoved;
        }

        private void RemoveHandlers()
        {
            _buttonCreateChannel.onClick.RemoveListener(CreateChannelClickHandler);
            _buttonHideSearch.onClick.RemoveListener(_searchPerformer.ResetSearch);
            _searchPerformer.OnSearchValueChanged -= SearchValueChangedHandler;
            _searchPerformer.OnSearchSuccess -= SearchSuccessHandler;
            ChatService.OnSelectedChannelChanged -= UpdateSelectStates;
            ChatService.OnVisibleChannelAdded -= HandleVisibleChannelAdded;
            ChatService.OnVisibleChannelRemoved -= HandleVisibleChannelRemoved;
        }

        private void SearchValueChangedHandler(string value)
        {
            // Null and empty text both take the hide branch, because null?.Length gives null and
            // null > 0 is false; text such as "g" shows the search list and rebuilds it.
            if (value?.Length > 0)
            {
                ShowSearch();
                UpdateExistedSearchItems(value);
            }
            else
            {
                HideSearch();
            }
        }

        private void SearchSuccessHandler(int userId)
        {
            AddItemToSearchListIfNeed(userId);
            UpdateSelectStates();
        }

        private void CreateChannelClickHandler() => OnWantCreateChannelSubview.Invoke();

        private void ShowSearch() => ShowHideSearch(true);
        private void HideSearch() => ShowHideSearch(false);

        private void ShowHideSearch(bool toShow)
        {
            _scrollRectItems.gameObject.SetActive(!toShow);
            _scrollRectItemsSearch.gameObject.SetActive(toShow);
            _buttonHideSearch.gameObject.SetActive(toShow);
        }

        private void UpdateExistedSearchItems(string searchString)
        {
            // The search list is rebuilt from nothing on every text change, so items added earlier
            // by a successful user search are dropped as well.
            _channelItemsSearch.DeactivateAndClear(_channelItemsSearchPool);
            AddExistedSearchItems(searchString);
            UpdateSelectStates();
        }

        private void AddExistedSearchItems(string searchString)
        {
            // Only channels already in the main list can match, by a case-blind prefix of the
            // shown name, so "gen" finds "General" but not "My general".
            _channelItems.FindAll(c => c.VisibleChannel.ShownName.StartsWith(searchString, System.StringComparison.OrdinalIgnoreCase))
                         .ConvertAll(c => c.VisibleChannel)
                         .ForEach(AddItemToSearchList);
        }

        private bool IsSearchItemNotExistFor(int userId)
        {
            // A search item counts as this user's when its channel name equals the user id written
            // in decimal, so user 42 matches a channel named "42".
            return !_channelItemsSearch.Exists(i => i.VisibleChannel.ChannelName == userId.ToString());
        }

        private void RemoveNonExistentItems()
        {
            var existedChannels = ChatService.GetVisibleChannels();
            // Works on a copy: every item whose channel name ChatService still reports is struck
            // off, and the items left over are stale. With items A, B and C and reported channels
            // A and C, only B is removed.
            var itemsToFind = new System.Collections.Generic.List<ChannelItem>(_channelItems);
            
            foreach (var channelData in existedChannels)
            {
                itemsToFind.RemoveAll(c => c.VisibleChannel.ChannelName == channelData.ChannelName);
            }
            
            itemsToFind.ForEach(RemoveChannelItem);
        }

        private void AddItemsIfNotYet()
        {
            foreach (var channel in ChatService.GetVisibleChannels())
            {
                // Skips channels that some main item already holds, so the calls from both Awake
                // and OnEnable add no duplicates.
                if (!IsItemExistFor(channel))
                {
                    AddItemToMainList(channel);
                }
            }
        }

        private void HandleVisibleChannelAdded(VisibleChannel channel)
        {
            AddItemToMainList(channel);
            UpdateSelectStates();
        }

        private void HandleVisibleChannelRemoved(VisibleChannel channel)
        {
            ChannelItem item = _channelItems.Find(c => c.VisibleChannel == channel);
            
            // A removal for a channel with no main item is ignored.
            if (item != null)
            {
                RemoveChannelItem(item);
            }
        }

        private void RemoveChannelItem(ChannelItem item)
        {
            // The item goes back to the main pool only; a search item bound to the same channel is
            // left as it is.
            _channelItemsPool.Deactivate(item);
            _channelItems.Remove(item);
            UpdateSelectStates();
        }
        
        private void AddItemToMainList(VisibleChannel channel)
        {
            AddItem(channel, _channelItems, _channelItemsPool);
        }

        private void AddItemToSearchListIfNeed(int userId)
        {
            // Builds a search item only when none exists yet for this user, so repeated successes
            // for one id add it once.
            if (IsSearchItemNotExistFor(userId))
            {
                VisibleChannel channel = ChatService.GetVisibleChannelForPrivate(userId);
                AddItemToSearchList(channel);
            }
        }

        private void AddItemToSearchList(VisibleChannel channel)
        {
            AddItem(channel, _channelItemsSearch, _channelItemsSearchPool);
        }

        private void AddItem(VisibleChannel channel, System.Collections.Generic.ICollection<ChannelItem> channelItems, Pool<ChannelItem> channelItemsPool)
        {
            ChannelItem item = channelItemsPool.CreateOrActivate();
            // Moving a reused pooled item to the end makes the display order follow the order in
            // which items were added.
            item.transform.SetAsLastSibling();
            item.Set(channel, WantSelectHandler);
            channelItems.Add(item);
        }

        private void WantSelectHandler(ChannelItem item)
        {
            // A channel picked from the search results may not be visible yet, so it is registered
            // with ChatService before it is selected.
            ChatService.AddVisibleChannelForPrivateIfNotYet(item.VisibleChannel);
            ChatService.SelectChannel(item.VisibleChannel);
            Hide();
        }
        
        private void UpdateSelectStates()
        {
            UpdateSelectStates(_channelItems);
            UpdateSelectStates(_channelItemsSearch);
        }
        
        private bool IsItemExistFor(VisibleChannel channel)
        {
            return _channelItems.Exists(c => c.VisibleChannel == channel);
        }
        
        private static void UpdateSelectStates(System.Collections.Generic.List<ChannelItem> channelItems)
        {
            VisibleChannel selected = ChatService.GetSelectedChannel();
            // Every item in the list is set, true only where its channel is == the selected one,
            // so the previously marked item is cleared without being remembered.
            channelItems.ForEach(i => i.SetSelectState(i.VisibleChannel == selected));
        }
    }
}
