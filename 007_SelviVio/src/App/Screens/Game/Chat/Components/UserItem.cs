/*
 * A selectable user row: clicking the row flips its toggle, and IsSelected reads that toggle. The
 * user's own row is bound as selected and locked, because both the toggle and the row button are
 * made non-interactable.
 */
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Chat.Components {
	public class UserItem : MonoBehaviour {
		public int UserId { get; private set; }
		public bool IsSelected => _toggleSelected.isOn;
		
		[SerializeField] private Button _buttonItem;
		[SerializeField] private TextMeshProUGUI _textPlayerName;
		[SerializeField] private TextMeshProUGUI _textInfo;
		[SerializeField] private Toggle _toggleSelected;
		[SerializeField] private LoadingHelperUi _loadingHelper;
		
		public void Set(int userId, bool isOwn) {
			UserId = userId;
			
			// For other users the toggle is reset to off, so a reused row does not keep the
			// previous user's selection.
			_toggleSelected.isOn = isOwn;
			_toggleSelected.interactable = !isOwn;
			_buttonItem.interactable = !isOwn;
			
			BadgeUtil.Set(userId, _textPlayerName, _textInfo, false, _loadingHelper);
		}

		// ===========================================================================
		// Unity events
		// ===========================================================================

		private void Awake() {
			_buttonItem.onClick.AddListener(() => { _toggleSelected.isOn = !_toggleSelected.isOn; });
		}
	}
}
