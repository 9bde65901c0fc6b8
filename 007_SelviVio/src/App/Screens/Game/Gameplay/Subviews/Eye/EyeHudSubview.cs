/*
 * Keeps the eye middle subview active only while the camera is in eye mode. It subscribes to
 * camera mode changes on enable, after the base enable, and unsubscribes on disable. Because it
 * reacts only to changes, the subview's state is updated only on the first mode change after
 * enabling.
 */
using SelviVio.App.Screens.Common;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Eye
{
    public class EyeHudSubview : BaseHudSubview
    {
        // -------------- Fields --------------
        [SerializeField] private EyeMiddleSubview _eyeMiddleSubview;

        // ---------------------------- Lifecycle ----------------------------
        protected override void OnEnable()
        {
            base.OnEnable();
            CamerasModule.OnCurrentModeChanged += CameraModeChangedHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CamerasModule.OnCurrentModeChanged -= CameraModeChangedHandler;
        }

        // ---------------------------- Handlers ----------------------------
        private void CameraModeChangedHandler()
        {
            GameObjectUtil.ChangeStateIfNeed(_eyeMiddleSubview.gameObject, CamerasModule.IsEyeMode);
        }
    }
}
