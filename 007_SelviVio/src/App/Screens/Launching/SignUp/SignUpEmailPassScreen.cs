/*
 * Creates an account from email and password after checks on the email, the password and
 * privacy-policy consent, then opens the email confirmation screen. A button can fill in a
 * generated password and turn on the show-password toggle so it is visible.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.App.Screens.Launching.Welcome;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.SignUp
{
    public class SignUpEmailPassScreen : BaseEmailPassScreen
    {
        #region Polias
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonGeneratePass;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private Toggle _togglePolicy;
        #endregion Polias

        #region Unity lifecycle
        protected override void Awake()
        {
            base.Awake();
            _buttonBack.onClick.AddListener(Go<WelcomeScreen>);
            _buttonGeneratePass.onClick.AddListener(HandleGeneratePass);
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }
        #endregion Unity lifecycle

        #region Private
        private void HandleGeneratePass()
        {
            _inputFieldPass.text = PasswordUtil.GeneratePassword(4, 4);
            _toggleShowPass.isOn = true;
        }

        private void HandleNext()
        {
            // Checks run in order and stop at the first failure, so the policy toggle is checked
            // only once the email and password pass.
            if (ScreensUtil.ValidateEmail(_inputFieldEmail) && ScreensUtil.ValidatePass(_inputFieldPass) && ScreensUtil.ValidatePrivacyPolicy(_togglePolicy))
            {
                // The email is trimmed and written back before being stored as LastInputEmail,
                // while the password is stored as typed.
                _inputFieldEmail.text = _inputFieldEmail.text.Trim();
                LastInputEmail = _inputFieldEmail.text;
                LastInputPassword = _inputFieldPass.text;
                Loading.ShowMinimal(3f);
                ServerService.CreateEmailPassword(LastInputEmail, LastInputPassword, HandleSuccess, null, HandleFail);
            }
        }

        private void HandleSuccess()
        {
            // The loader shown in HandleNext is hidden before moving to the confirmation screen.
            Loading.Hide();
            Go<SignUpConfirmEmailScreen>();
        }
        #endregion Private
    }
}
