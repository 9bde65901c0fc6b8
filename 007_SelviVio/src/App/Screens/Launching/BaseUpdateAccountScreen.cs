/*
 * Base for screens that edit the account's name, position and company. The fields are filled from
 * the server account on enable. Both Next buttons validate the name, write all three fields into
 * the account, and send an update. Success hides loading and calls the subclass's GoNextScreen.
 * Failure goes to the shared HandleFail popups.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Services.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching
{
    public abstract class BaseUpdateAccountScreen : BaseLaunchingScreen
    {
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private TMP_InputField _inputFieldName;
        [SerializeField] private TMP_InputField _inputFieldPosition;
        [SerializeField] private TMP_InputField _inputFieldCompany;

        protected virtual void Awake()
        {
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }

        protected virtual void OnEnable()
        {
            _inputFieldName.text = ServerService.Account.Name;
            _inputFieldCompany.text = ServerService.Account.Company;
            _inputFieldPosition.text = ServerService.Account.Position;
        }

        protected abstract void GoNextScreen();

        private void HandleNext()
        {
            // Only the name is validated. Position and company are saved as typed, even when
            // empty.
            if (_inputFieldName.ValidateName())
            {
                // The account object is changed before the request, so it keeps the new values
                // even if the update fails.
                ServerService.Account.Name = _inputFieldName.text;
                ServerService.Account.Position = _inputFieldPosition.text;
                ServerService.Account.Company = _inputFieldCompany.text;
                Loading.ShowMinimal();
                ServerService.UpdateAccount(HandleSuccess, null, HandleFail);
            }
        }

        private void HandleSuccess()
        {
            Loading.Hide();
            GoNextScreen();
        }
    }
}
