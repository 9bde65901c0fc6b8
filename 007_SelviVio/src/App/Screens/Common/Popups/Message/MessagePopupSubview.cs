/*
 * A message popup with one localized text, which can take format arguments, and one button. It
 * runs onHide whenever it closes. It runs onOk only if the OK button closed it. Return also closes
 * it, but it does not count as OK. The ShowIfNotEmpty variants skip a null or empty message id, so
 * callers can pass optional messages directly. Each Show replaces the callbacks and clears the OK
 * flag from the previous showing.
 */
using System;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Popups.Message
{
    public class MessagePopupSubview : BasePopupSubview
    {
        [SerializeField]
        private BaseTextLocalizer _textContent;
        [SerializeField]
        private BaseTextLocalizer _textButton;
        [SerializeField]
        private Button _buttonOk;

        private Action _onHide;
        private Action _onOk;
        /// <summary>
        /// Set only by the OK button's listener. It decides in OnDisable whether onOk runs, so
        /// Return or other closing paths leave it false.
        /// </summary>
        private bool _wasOkClicked;


        public void ShowIfNotEmpty(string messageId, string buttonId, params object[] forFormat)
        {
            ShowIfNotEmpty(messageId, buttonId, null, null, forFormat);
        }

        public void ShowIfNotEmpty(string messageId, string buttonId, Action onHide, Action onOk = null, params object[] forFormat)
        {
            if (!string.IsNullOrEmpty(messageId))
            {
                Show(messageId, buttonId, onHide, onOk, forFormat);
            }
        }

        public void Show(string messageId, string buttonId, params object[] forFormat)
        {
            Show(messageId, buttonId, null, null, forFormat);
        }

        public void Show(string messageId, string buttonId, Action onHide, Action onOk = null, params object[] forFormat)
        {
            _textContent.ChangeId(messageId, forFormat);
            _textButton.ChangeId(buttonId);
            _onHide = onHide;
            _onOk = onOk;
            // Resetting the flag here keeps an OK click from an earlier showing from triggering
            // this showing's onOk.
            _wasOkClicked = false;

            gameObject.SetActive(true);
        }

        protected override void ProcessKeysInput()
        {
            base.ProcessKeysInput();

            if (Input.GetKeyDown(KeyCode.Return))
            {
                Hide();
            }
        }

        /// <summary>
        /// Awake runs once per component, so the OK listener is added only once.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _buttonOk.onClick.AddListener(() =>
            {
                _wasOkClicked = true;
                Hide();
            });
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // onHide always runs before onOk. A caller that passes both sees hide first, then OK.
            _onHide?.Invoke();

            if (_wasOkClicked)
            {
                _onOk?.Invoke();
            }
        }
    }
}
