/*
 * Builds a new users channel from a typed name and a set of picked users. Awake wires the pool,
 * the buttons and the search events once rather than on each enable. Each OnEnable clears the name
 * field, resets the search and rebuilds the list with just the current user's own item. A
 * successful search adds an item for the found user id unless one is already listed, and any
 * change of the search text drops the items not selected, so picked users survive from one search
 * to the next. Next validates the name, gathers the ids of selected items and asks ChatService to
 * create the channel.
 */
using UnityEngine;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Game.Chat.Components;
using PrinoNo.CoreLib.Patterns.Pool;
using SelviVio.App.Screens.Common.Components;
using SelviVio.Core.Services.Chat;
using TMPro;
using SelviVio.App.Screens.Common.Utils;
using PrinoNo.CoreLib.Utils.UnityBased;
using SelviVio.Core.Model.Users;

namespace SelviVio.App.Screens.Game.Chat.Subviews
{
    public class CreateChannelSubview : BasePopupSubview
    {
        [SerializeField] private UnityEngine.UI.ScrollRect _scrollRectItems = null;
        [SerializeField] private SearchPerformer _searchPerformer = null;
        [SerializeField] private UnityEngine.UI.Button _buttonBack = null;
        [SerializeField] private UnityEngine.UI.Button _buttonNext = null;
        [SerializeField] private TMP_InputField _inputFieldChannelName = null;
        [SerializeField] private UserItem _userItemPrefab = null;
        
        private readonly Pool<UserItem> _userItemsPool = new Pool<UserItem>();
        private readonly System.Collections.Generic.List<UserItem> _userItems = new System.Collections.Generic.List<UserItem>();


        protected override void Awake()
        {
            base.Awake();
            _userItemsPool.Init(_userItemPrefab, _scrollRectItems.content);
            _buttonBack.onClick.AddListener(Hide);
            _buttonNext.onClick.AddListener(NextClickHandler);
            _searchPerformer.OnSearchValueChanged += SearchValueChangedHandler;
            _searchPerformer.OnSearchSuccess += AddItemIfNotExistYet;
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            _inputFieldChannelName.text = string.Empty;
            _searchPerformer.ResetSearch();
            // Runs after the search reset, so the list always ends with only the own item,
            // whatever that reset triggers.
            ResetItems();
        }
        
        private void SearchValueChangedHandler(string value)
        {
            DeactivateUnselected();
        }

        private void ResetItems()
        {
            _userItems.DeactivateAndClear(_userItemsPool);
            AddItem(UsersModel.CurrentUserId, true);
        }

        private void DeactivateUnselected()
        {
            // Collects the unselected items first, then returns them to the pool and removes them,
            // so the list is never changed while FindAll walks it. From [own, A unselected, B
            // selected], only A goes, provided own is selected.
            System.Collections.Generic.List<UserItem> unselectedUserItems = _userItems.FindAll(u => !u.IsSelected);
            unselectedUserItems.ForEach(_userItemsPool.Deactivate);
            unselectedUserItems.ForEach(u => _userItems.Remove(u));
        }

        private bool IsItemNotExistFor(int userId)
        {
            return !_userItems.Exists(i => i.UserId == userId);
        }

        private void AddItemIfNotExistYet(int userId)
        {
            if (IsItemNotExistFor(userId))
            {
                AddItem(userId, false);
            }
        }

        private void AddItem(int userId, bool isOwn)
        {
            UserItem item = _userItemsPool.CreateOrActivate();
            item.transform.SetAsLastSibling();
            item.Set(userId, isOwn);
            _userItems.Add(item);
        }
        
        private void NextClickHandler()
        {
            // When validation fails, nothing is created and the popup stays open.
            if (ScreensUtil.ValidateChatName(_inputFieldChannelName))
            {
                string channelName = _inputFieldChannelName.text;
                
                System.Collections.Generic.List<int> selectedUserIds = 
                    _userItems.FindAll(u => u.IsSelected).ConvertAll(u => u.UserId);
                
                ChatService.CreateVisibleUsersChannel(channelName, string.Empty, UsersModel.CurrentUserId, selectedUserIds.ToArray());
                Hide();
            }
        }
    }
}
