/*
 * Opens the admin panel in _adminSubview when AdminModel raises OnWantShowAdmin, or when the O key
 * is pressed while input is in HUD UI mode. The event subscription exists only while this
 * component is enabled.
 */
using SelviVio.App.Model.Admin;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;

namespace SelviVio.App.Screens.Game.Admin {
	public class AdminScreen : BaseGameScreen {
		[SerializeField] private AdminParentSubview _adminSubview;
		
		// ===========================================================================
		// Unity events
		// ===========================================================================

		private void OnEnable() {
			AdminModel.OnWantShowAdmin += _adminSubview.Show;
		}
		
		private void Update() {
			if (InputModule.IsHudUiMode && Input.GetKeyDown(KeyCode.O)) {
				_adminSubview.Show();
			}
		}
		
		private void OnDisable() {
			AdminModel.OnWantShowAdmin -= _adminSubview.Show;
		}
	}
}
