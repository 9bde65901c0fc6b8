/*
 * Registers the subview's game object with the input module while it is enabled. On enable it
 * pushes itself onto the UI input list for its mode, unless that mode is None, and, when
 * ToChangeSpinMode is set, onto the spin-mode list with SpinMode.None. On disable it pops both
 * entries under the same conditions before calling the base. Each frame, keys are handled only
 * while the module's active UI mode equals this subview's mode, and by default Escape hides it.
 */
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;

namespace SelviVio.App.Screens.Common
{
    public abstract class BaseAffectsInputSubview : BaseSubview
    {
        private bool IsSuitableUiMode => InputModule.UiInputMode == UiInputMode;

        protected abstract UiInputMode UiInputMode { get; }

        protected abstract bool ToChangeSpinMode { get; }

        protected virtual void OnEnable()
        {
            if (UiInputMode != UiInputMode.None)
            {
                InputModule.PushToUiList(gameObject, UiInputMode);
            }

            if (ToChangeSpinMode)
            {
                InputModule.PushToSpinModeList(gameObject, SpinMode.None);
            }
        }

        protected virtual void Update()
        {
            if (IsSuitableUiMode)
            {
                ProcessKeysInput();
            }
        }

        /// <summary>
        /// Each pop is guarded by the same check as its push in OnEnable, so only entries this
        /// object added get removed.
        /// </summary>
        protected override void OnDisable()
        {
            if (UiInputMode != UiInputMode.None)
            {
                InputModule.PopFromUiList(gameObject);
            }

            if (ToChangeSpinMode)
            {
                InputModule.PopFromSpinModeList(gameObject);
            }

            base.OnDisable();
        }

        protected virtual void ProcessKeysInput()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }
    }
}
