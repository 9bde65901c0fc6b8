/*
 * Shows a localized message with a dynamic list of buttons drawn from a pool. Each Show returns
 * the previous buttons to the pool. It then creates one item per id in enumeration order, with
 * indices from 0. A click hides the popup and then reports the index. Example: ids ["a","b"] give
 * items 0 and 1, and clicking "b" calls onSelected(1). The optional onHide runs on every disable,
 * including after a selection.
 */
using System;
using System.Collections.Generic;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;

namespace SelviVio.App.Screens.Common.Popups.Dialog
{
	public class DialogPopupSubview : BasePopupSubview
	{
		private readonly Pool<DialogItem> _pool = new Pool<DialogItem>();
		private readonly List<DialogItem> _items = new List<DialogItem>();

		[SerializeField]
		private BaseTextLocalizer _textContent;

		[SerializeField]
		private DialogItem _itemPrefab;

		[SerializeField]
		private Transform _transformButtonsContainer;

		private Action<int> _onSelected;
		private Action _onHide;

		public void Show(string messageId, IEnumerable<string> buttonsIds, Action<int> onSelected, Action onHide = null, params object[] forFormat)
		{
			_onSelected = onSelected;
			_onHide = onHide;

			_textContent.ChangeId(messageId, forFormat);
			// A null or empty message id hides the text object, leaving only the buttons.
			_textContent.gameObject.SetActive(messageId?.Length > 0);

			// Sets up the pool on the first Show only, so items are reused on later calls.
			_pool.InitIfNotYet(_itemPrefab, _transformButtonsContainer);
			_items.DeactivateAndClear(_pool);
			CreateButtons(buttonsIds);

			gameObject.SetActive(true);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_onHide?.Invoke();
		}

		private void CreateButtons(IEnumerable<string> buttonsIds)
		{
			int i = 0;
			foreach (string buttonId in buttonsIds)
			{
				DialogItem item = _pool.CreateOrActivate();
				item.Init(i++, buttonId, ClickedHandler);
				// Moving each new item to the end keeps the on-screen order the same as the id
				// order, whatever its sibling position was when it was pooled.
				item.transform.SetAsLastSibling();

				_items.Add(item);
			}
		}

		private void ClickedHandler(int index)
		{
			Hide();
			_onSelected?.Invoke(index);
		}
	}
}
