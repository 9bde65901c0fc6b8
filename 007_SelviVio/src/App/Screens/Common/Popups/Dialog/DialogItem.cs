/*
 * A single option button in the dialog popup: Init gives it a localized label, its position index
 * and a callback, and a click passes that index back to the callback.
 */
using System;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Popups.Dialog
{
    public class DialogItem : MonoBehaviour
    {
        [SerializeField]
        private BaseTextLocalizer _textButton;
        [SerializeField]
        private Button _button;

        private int _index;
        private Action<int> _onClicked;


        /// <summary>
        /// Must be called before the item can be clicked usefully; if it is not, _onClicked stays
        /// null and a click does nothing.
        /// </summary>
        public void Init(int index, string id, Action<int> onClicked)
        {
            _index = index;
            _textButton.ChangeId(id);
            _onClicked = onClicked;
        }

        /// <summary>
        /// Adding the listener here and removing it in OnDisable keeps exactly one subscription
        /// across repeated enable and disable cycles, so one click never fires the callback twice.
        /// </summary>
        private void OnEnable()
        {
            _button.onClick.AddListener(ClickHandler);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(ClickHandler);
        }

        private void ClickHandler()
        {
            _onClicked?.Invoke(_index);
        }
    }
}
