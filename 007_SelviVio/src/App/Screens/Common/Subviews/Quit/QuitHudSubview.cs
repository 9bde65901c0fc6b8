/*
 * A HUD control for quitting and switching between fullscreen and windowed. On enable it shows the
 * switch button that fits the current state and adds the button listeners. On disable it removes
 * them. Its Update does not call the base, and it reads keys only in HUD UI mode, or always when
 * _toProcessKeysAlways is set. On desktop builds, outside voice chat, Escape opens a three-option
 * dialog. The fullscreen shortcut reuses that dialog's first option. The quit button asks for
 * confirmation, but the dialog's exit option quits at once.
 */
using SelviVio.App.Apps;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Constants;
using SelviVio.Core.Services.Voice;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Common.Subviews.Quit
{
    public class QuitHudSubview : BaseHudSubview
    {
        /// <summary>
        /// The order must match HandleSelectedOption: index 0 toggles fullscreen, 1 quits, and 2
        /// matches no case, so it only closes the dialog.
        /// </summary>
        private static readonly string[] ToFullscreenIds = { "cmn.ToFullscreen", "cmn.Exit", "Cancel" };
        private static readonly string[] ToWindowedIds = { "cmn.ToWindowed", "cmn.Exit", "Cancel" };

        [SerializeField]
        private Button _buttonQuit;
        [SerializeField]
        private Button _buttonSwitchToFullscreen;
        [SerializeField]
        private Button _buttonSwitchToWindowed;
        [SerializeField]
        private bool _toProcessKeysAlways;

        
        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateStates(ResolutionsModule.IsFullscreen);
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            RemoveHandlers();
        }

        protected override void Update()
        {
            // Key handling runs only in this branch. The base Update is deliberately not called.
            if (InputModule.IsHudUiMode || _toProcessKeysAlways)
            {
                ProcessKeysInput();
            }
        }

        protected override void ProcessKeysInput()
        {
            if (ApplicationUtil.IsDesktopCompilationPlatform && VoiceService.IsNotInVoiceChat)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    string[] ids = ResolutionsModule.IsFullscreen ? ToWindowedIds : ToFullscreenIds;
                    // The dialog gets an empty title, and its options depend on the current state:
                    // fullscreen offers to go windowed, and windowed offers fullscreen.
                    Dialog.Show(string.Empty, ids, HandleSelectedOption);
                    
                    // Returning here keeps the fullscreen shortcut from also firing in the same
                    // frame as Escape.
                    return;
                }
                
                if (InputUtil.IsKeysShortcutDown(KeyCodes.SwitchFullScreenKeys))
                {
                    // The shortcut takes the same path as picking the dialog's first option, which
                    // toggles the current mode.
                    HandleSelectedOption(0);
                }
            }
        }

        private static void QuitIfConfirmed()
        {
            Confirm.Show("cmn.SureExit", ParentApp.ProcessQuiting);
        }

        private void AddHandlers()
        {
            _buttonQuit.onClick.AddListener(QuitIfConfirmed);
            _buttonSwitchToFullscreen.onClick.AddListener(SwitchToFullscreen);
            _buttonSwitchToWindowed.onClick.AddListener(SwitchToWindowed);
        }

        private void RemoveHandlers()
        {
            _buttonQuit.onClick.RemoveListener(QuitIfConfirmed);
            _buttonSwitchToFullscreen.onClick.RemoveListener(SwitchToFullscreen);
            _buttonSwitchToWindowed.onClick.RemoveListener(SwitchToWindowed);
        }

        private void UpdateStates(bool isFullscreen)
        {
            // Each button appears only when switching is possible and is needed. In windowed mode
            // only To Fullscreen shows, and in fullscreen only To Windowed. When switching is
            // impossible, neither shows.
            bool showToFullscreen = ResolutionsModule.CanSwitchFullscreen && !isFullscreen;
            bool showToWindowed = ResolutionsModule.CanSwitchFullscreen && isFullscreen;

            _buttonSwitchToFullscreen.gameObject.SetActive(showToFullscreen);
            _buttonSwitchToWindowed.gameObject.SetActive(showToWindowed);
        }

        private void HandleSelectedOption(int index)
        {
            switch (index)
            {
                case 0:
                    // The two branches cover both states, so index 0 always toggles.
                    if (ResolutionsModule.IsFullscreen)
                    {
                        SwitchToWindowed();
                    }
                    else if (!ResolutionsModule.IsFullscreen)
                    {
                        SwitchToFullscreen();
                    }
                    break;
                case 1:
                    ParentApp.ProcessQuiting();
                    break;
            }
        }

        private void SwitchToWindowed()
        {
            // The buttons are updated to the requested state before the module is asked to switch,
            // even if the switch turns out not to happen.
            UpdateStates(false);
            ResolutionsModule.SwitchToWindowedIfCan();
        }

        private void SwitchToFullscreen()
        {
            UpdateStates(true);
            ResolutionsModule.SwitchToFullscreenIfCan();
        }        
    }
}
