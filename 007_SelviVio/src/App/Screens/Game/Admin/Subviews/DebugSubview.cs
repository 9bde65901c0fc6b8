/*
 * Admin page with two toggles. One enables or disables the scene's CullingModule component, and
 * the other passes its value to DebugModule.ChangeDebugViewsState. Both toggles are set from the
 * current state once in Awake, and their listeners are attached only while the page is enabled.
 */
using SelviVio.App.Screens.Common.Utils;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.RenderingLib.Modules.Culling;

namespace SelviVio.App.Screens.Game.Admin.Subviews {
	public class DebugSubview : BaseAdminSubview {
		[SerializeField] private Toggle _toggleCullingModule;
		[SerializeField] private Toggle _toggleFps;
		
		private CullingModule _cullingModule;
		
		// ===========================================================================
		// Unity events
		// ===========================================================================

		protected override void Awake() {
			base.Awake();
			Init();
		}

		protected override void OnEnable() {
			base.OnEnable();
			AddHandlers();
		}

		protected override void OnDisable() {
			base.OnDisable();
			RemoveHandlers();
		}
		
		// ===========================================================================
		// Other
		// ===========================================================================

		private void Init() {
			// Passing true lets FindObjectOfType also find a CullingModule on an inactive object.
			// The reference is cached for later toggle changes.
			_cullingModule = FindObjectOfType<CullingModule>(true);

			// Awake runs before OnEnable attaches the listeners, so setting isOn here does not
			// fire the handlers.
			_toggleFps.isOn = DebugModule.AreDebugViewsActive;
			_toggleCullingModule.isOn = _cullingModule.enabled;
		}
		
		private void AddHandlers() {
			_toggleCullingModule.onValueChanged.AddListener(SetCullingModuleState);
			_toggleFps.onValueChanged.AddListener(DebugModule.ChangeDebugViewsState);
		}

		private void RemoveHandlers() {
			_toggleCullingModule.onValueChanged.RemoveListener(SetCullingModuleState);
			_toggleFps.onValueChanged.RemoveListener(DebugModule.ChangeDebugViewsState);
		}
		
		private void SetCullingModuleState(bool value) {
			_cullingModule.enabled = value;
		}
	}
}
