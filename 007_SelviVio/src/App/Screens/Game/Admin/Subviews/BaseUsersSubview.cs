/*
 * Base for admin pages that list users found by a search. Each successful search appends a pooled
 * item for the returned user id, and any change to the search text returns all listed items to the
 * pool. Subclasses define what clicking an item does.
 */
using System.Collections.Generic;
using SelviVio.App.Screens.Common.Components;
using SelviVio.App.Screens.Game.Admin.Components;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.App.Screens.Game.Admin.Subviews {
	public abstract class BaseUsersSubview<T> : BaseAdminSubview where T : BaseUserItem {
		protected readonly List<T> Items = new List<T>();
		private readonly Pool<T> _itemsPool = new Pool<T>();
		
		[SerializeField] protected SearchPerformer _searchPerformer;
		[SerializeField] private Transform _itemsContainer;
		[SerializeField] private T _itemPrefab;

		protected T LastItem => Items.GetLast();
		
		// ===========================================================================
		// Unity events
		// ===========================================================================

		protected override void Awake() {
			base.Awake();
			
			_itemsPool.Init(_itemPrefab, _itemsContainer);
			_searchPerformer.OnSearchValueChanged += SearchValueChangedHandler;
			_searchPerformer.OnSearchSuccess += AddItem;
		}
		
		// ===========================================================================
		// Other
		// ===========================================================================

		protected virtual void AddItem(int userId) {
			T itemInstance = _itemsPool.CreateOrActivate();
			
			// Moving the instance to the last sibling keeps the on-screen order matching the order
			// items were added to Items, whether the instance is new or reused.
			itemInstance.transform.SetAsLastSibling();
			itemInstance.Set(userId, HandleItemClicked);
			
			Items.Add(itemInstance);
		}
		
		protected void DeactivateItems() {
			PoolUtil.DeactivateAndClear(Items, _itemsPool);
		}
		
		protected abstract void HandleItemClicked(int userId);

		/// <summary>
		/// The new value itself is not used. Any edit clears the earlier results.
		/// </summary>
		private void SearchValueChangedHandler(string searchValue) {
			DeactivateItems();
		}
	}
}
