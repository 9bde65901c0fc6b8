/*
 * Signs a user in with email and password, or asks the server to mail a password-reset link. Both
 * buttons for moving on run HandleNext, which validates both fields, trims the email, stores both
 * values as the last input and starts the login. LoadAccountAndHandle from the base screen takes
 * over on success. A reset needs only a valid email.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.App.Screens.Launching.Welcome;
using SelviVio.Core.Services.Server;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.LogIn
{
    public class LogInScreen : BaseEmailPassScreen
    {
        #region Polias
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonResetPass;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        #endregion Polias

        #region Unity lifecycle
        protected override void Awake()
        {
            base.Awake();
            _buttonBack.onClick.AddListener(Go<WelcomeScreen>);
            _buttonResetPass.onClick.AddListener(HandleResetPass);
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }
        #endregion Unity lifecycle

        #region Private
        private void HandleResetPass()
        {
            if (ScreensUtil.ValidateEmail(_inputFieldEmail))
            {
                Loading.ShowMinimal(3f);
                // The lambda reads the field when the reset completes, so the message shows
                // whatever the field holds at that moment.
                ServerService.ResetPassword(_inputFieldEmail.text, () => ResetPassCompletedHandler(_inputFieldEmail.text), null, HandleFail);
            }
        }

        private void HandleNext()
        {
            if (ScreensUtil.ValidateEmail(_inputFieldEmail) && ScreensUtil.ValidatePass(_inputFieldPass))
            {
                // The trimmed email is written back so the field and LastInputEmail agree; the
                // password is kept as typed.
                _inputFieldEmail.text = _inputFieldEmail.text.Trim();
                LastInputEmail = _inputFieldEmail.text;
                LastInputPassword = _inputFieldPass.text;
                Loading.ShowMinimal(3f);
                ServerService.LoginEmailPassword(LastInputEmail, LastInputPassword, LoadAccountAndHandle, null, HandleFail);
            }
        }

        private static void ResetPassCompletedHandler(string email)
        {
            Loading.Hide();
            Message.Show("lnch.LinkSentEmail", "cmn.Cool", email);
        }
        #endregion Private
    }
}
