/*
 * Draws a pie chart from fractions. Each slice is a pooled Image whose fillAmount is its fraction
 * and whose rotation starts where the previous slice ended, with colours cycling through
 * Colors.Palette.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SelviVio.Core.Constants;
using PrinoNo.CoreLib.Patterns.Pool;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Diagram {
	public class DiagramItem : MonoBehaviour {
		[SerializeField] private Transform	_transformItemsContainer	= null;
		[SerializeField] private Image		_itemPrefab					= null;

		private readonly Pool<Image> _pool	= new Pool<Image>();
		private readonly List<Image> _items	= new List<Image>();

		public void FillWith(List<float> percents) {
			PoolUtil.InitIfNotYet(_pool, _itemPrefab, _transformItemsContainer);
			// Old slices go back to the pool before new ones are taken, so repeated calls reuse
			// images.
			PoolUtil.DeactivateAndClear(_items, _pool);
			CreateItems(percents);
		}

		private void CreateItems(IReadOnlyList<float> percents) {
			float fillAmount = 0f;
			for (int i = 0; i < percents.Count; i++) {
				var percent = percents[i];
				var image = _pool.CreateOrActivate();
				var t = image.transform;
				t.SetAsLastSibling();
				// The rotation is the running total so far times 360 degrees about -z; e.g.
				// fractions 0.25 and 0.5 put the second slice at (0,0,-90).
				t.localEulerAngles = fillAmount * 360f * Vector3.back;
				image.color = Colors.Palette[i % Colors.Palette.Length];
				image.fillAmount = percent;
				fillAmount += percent;
				_items.Add(image);
			}
		}
	}
}
