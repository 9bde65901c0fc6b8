/*
 * Popup for choosing an avatar prefab. Show enters wardrobe mode and activates the popup. On
 * enable it takes the saved avatar index, clamped to range, and falls back to the first avatar the
 * player's role allows. It then turns on that avatar's category toggle and builds pooled
 * AvatarItems for the allowed avatars of that category. Items report selection back, which updates
 * the arrow buttons. Single arrows step the selection, and double arrows scroll the list. Next
 * saves the chosen index locally and exits wardrobe mode with that data.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe.Components;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Utils.UnityBased;
using SelviVio.Core.Constants;

namespace SelviVio.App.Screens.Wardrobe.Popups.Wardrobe
{
    public class WardrobePopupSubview : BasePopupSubview
    {
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonLeft;
        [SerializeField] private Button _buttonRight;
        [SerializeField] private Button _buttonDoubleLeft;
        [SerializeField] private Button _buttonDoubleRight;
        [SerializeField] private Image _imageChoiceBig;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private AvatarItem _avatarItemPrefab;
        [SerializeField] private Transform _transformItemsContainer;

        [SerializeField] private List<Toggle> _togglesCategories;

        private static AvatarPrefabHolder[] Avatars => WardrobeModule.WardrobeAssets._customAvatarPrefabs;

        private static AvatarLocalData AvatarLocal => LocalModel.GetOrInit<AvatarLocalData>(DataIds.AvatarLocal);

        /// <summary>
        /// Items come from this pool and are tracked in _avatarItems in display order.
        /// RecreateItems returns all of them to the pool.
        /// </summary>
        private readonly Pool<AvatarItem> _avatarItemsPool = new Pool<AvatarItem>();
        private readonly List<AvatarItem> _avatarItems = new List<AvatarItem>();

        private AvatarPrefabHolder _selectedAvatar;

        public void Show()
        {
            WardrobeModule.EnterWardrobeMode();
            gameObject.SetActive(true);
        }

        protected override void Awake()
        {
            base.Awake();
            InitPool();
            InitHandlers();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            InitSelectedAvatar();
            SelectCurrentAvatar();
        }

        /// <summary>
        /// Overridden with an empty body, so this popup handles no keys through this hook.
        /// </summary>
        protected override void ProcessKeysInput() { }

        private static bool HasRequiredPlayerRoleFor(AvatarPrefabHolder avatar)
        {
            return UsersModel.HasCurrentPlayerRole(avatar._data._playerRoleId);
        }

        private void InitPool()
        {
            _avatarItemsPool.Init(_avatarItemPrefab, _transformItemsContainer);
        }

        private void InitSelectedAvatar()
        {
            // Clamping keeps a stale saved index in range. For example, a saved 7 with 5 avatars
            // gives 4.
            var index = Mathf.Clamp(AvatarLocal.Data.PrefabIndex, 0, Avatars.Length - 1);

            _selectedAvatar = Avatars[index];

            if (!HasRequiredPlayerRoleFor(_selectedAvatar))
            {
                // Falls back to the first avatar, in array order, that the player's role allows.
                _selectedAvatar = Array.Find(Avatars, HasRequiredPlayerRoleFor);
            }
        }

        private void SelectCurrentAvatar()
        {
            for (int i = 0; i < _togglesCategories.Count; i++)
            {
                // The toggle index equals the category number. Turning on a toggle that was off
                // also fires its listener. The direct call below covers a toggle that was already
                // on.
                _togglesCategories[i].isOn = i == _selectedAvatar._data._category;
            }

            ChangeCategory(_selectedAvatar._data._category);
        }

        private void InitHandlers()
        {
            _buttonNext.onClick.AddListener(GoNextHandler);
            _buttonLeft.onClick.AddListener(LeftClickHandler);
            _buttonRight.onClick.AddListener(RightClickHandler);
            _buttonDoubleLeft.onClick.AddListener(DoubleLeftClickHandler);
            _buttonDoubleRight.onClick.AddListener(DoubleRightClickHandler);
            _togglesCategories.ForEach(t => t.onValueChanged.AddListener(ToggleValueChangedHandler));
            _scrollRect.onValueChanged.AddListener(ScrollValueHandler);
        }

        private void ToggleValueChangedHandler(bool value)
        {
            if (value)
            {
                // All toggles share this listener, so the category is read from whichever toggle
                // is on. Turn-off events are ignored.
                var index = _togglesCategories.FindIndex(t => t.isOn);
                ChangeCategory(index);
            }
        }

        private void ChangeCategory(int category)
        {
            // Lists only the avatars of this category that the player's role allows.
            var avatars = Array.FindAll(Avatars, a => a._data._category == category && HasRequiredPlayerRoleFor(a));
            UpdateSelectedAvatarIfNeed(category, avatars);
            RecreateItems(avatars);
        }

        private void UpdateSelectedAvatarIfNeed(int category, IReadOnlyList<AvatarPrefabHolder> items)
        {
            // Keeps the current choice if it is in this category. Otherwise it picks the first
            // listed avatar. An empty list leaves the choice unchanged.
            if (_selectedAvatar._data._category != category && items.Count > 0)
            {
                _selectedAvatar = items[0];
            }
        }

        private void RecreateItems(AvatarPrefabHolder[] items)
        {
            // Every current item goes back to the pool first, so list indices always match the new
            // avatars.
            PoolUtil.DeactivateAndClear(_avatarItems, _avatarItemsPool);
            Array.ForEach(items, AddItem);
            UpdateItemsSelectedStates();
        }

        private void UpdateItemsSelectedStates()
        {
            // A toggle that changes to on fires the item's listener. That copies its sprite to the
            // preview and calls ItemSelectedHandler, which updates the arrows.
            _avatarItems.ForEach(i => i.SetSelected(i.Avatar == _selectedAvatar));
        }

        private void AddItem(AvatarPrefabHolder avatar)
        {
            var item = _avatarItemsPool.CreateOrActivate();
            item.Set(avatar, _imageChoiceBig, ItemSelectedHandler);
            // Reused pooled objects are moved to the end, so on-screen order matches list order.
            item.transform.SetAsLastSibling();
            _avatarItems.Add(item);
        }

        private void ItemSelectedHandler(AvatarPrefabHolder avatar)
        {
            _selectedAvatar = avatar;
            var index = GetSelectedIndex();
            // Arrows show only where a neighbour exists. For example, with 4 items at index 3, the
            // right arrow hides.
            _buttonLeft.gameObject.ChangeStateIfNeed(index > 0);
            _buttonRight.gameObject.ChangeStateIfNeed(index < _avatarItems.Count - 1);
        }

        private void GoNextHandler()
        {
            // Saves the index within the full Avatars array, not the filtered list, which matches
            // how InitSelectedAvatar reads it back.
            var index = Array.FindIndex(Avatars, a => a == _selectedAvatar);

            var data = new AvatarCustomizationData
            {
                PrefabIndex = index,
                PartsIndices = Array.Empty<short>()
            };

            Finish(data);
        }

        private void Finish(AvatarCustomizationData data)
        {
            Hide();
            // Local data is updated and saved before ExitWardrobeMode receives the same data.
            AvatarLocal.Data.ConvertFrom(data);
            LocalModel.Save(AvatarLocal);
            WardrobeModule.ExitWardrobeMode(data);
        }

        private void LeftClickHandler()
        {
            SelectNextOrPrev(false);
        }

        private void RightClickHandler()
        {
            SelectNextOrPrev(true);
        }

        private void SelectNextOrPrev(bool wantNext)
        {
            var index = GetSelectedIndex() + (wantNext ? 1 : -1);
            var maxIndex = _avatarItems.Count - 1;
            // Clamping stops at the ends, so going left from index 0 stays at 0. Selecting fires
            // the item's listener, which updates _selectedAvatar.
            index = Mathf.Clamp(index, 0, maxIndex);
            _avatarItems[index].SetSelected(true);

            // Scrolls to the item's share of the list. For example, index 2 of 5 items (maxIndex
            // 4) gives x = 0.5.
            _scrollRect.normalizedPosition = index * 1.0f / maxIndex * Vector2.right;
        }

        private int GetSelectedIndex()
        {
            // Returns -1 when the selected avatar is not in the current list.
            return _avatarItems.FindIndex(i => i.Avatar == _selectedAvatar);
        }

        private void DoubleLeftClickHandler()
        {
            MoveScrollNextOrPrev(false);
        }

        private void DoubleRightClickHandler()
        {
            MoveScrollNextOrPrev(true);
        }

        private void ScrollValueHandler(Vector2 value)
        {
            // The double arrows hide within 10% of either end of the horizontal scroll.
            _buttonDoubleLeft.gameObject.ChangeStateIfNeed(value.x > 0.1f);
            _buttonDoubleRight.gameObject.ChangeStateIfNeed(value.x < 0.9f);
        }

        private void MoveScrollNextOrPrev(bool wantNext)
        {
            var viewportWidth = _scrollRect.viewport.rect.width;
            var contentWidth = _scrollRect.content.rect.width;
            var maxDiff = contentWidth - viewportWidth;

            // When the content fits in the viewport, there is nothing to scroll, and the division
            // below is skipped.
            if (maxDiff > 0)
            {
                // Each step is 80% of the viewport width in normalized units. For example, content
                // 2000 and viewport 500 give maxDiff 1500, so the step is 400/1500 ≈ 0.267.
                var normalizedDiff = 0.8f * viewportWidth / maxDiff;
                var normalized = Mathf.Clamp01(_scrollRect.normalizedPosition.x + (wantNext ? normalizedDiff : -normalizedDiff));
                _scrollRect.normalizedPosition = Vector2.right * normalized;
            }
        }
    }
}
