/*
 * Tells the new user that a verification link was sent to their email and lets them go back or on
 * to entering profile info.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Server;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.SignUp
{
    public class SignUpConfirmEmailScreen : BaseLaunchingScreen
    {
        #region Polias
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private BaseTextLocalizer _textLocalizer;
        #endregion Polias

        #region Unity lifecycle
        private void Awake()
        {
            _buttonBack.onClick.AddListener(Go<SignUpEmailPassScreen>);
            _buttonNext.onClick.AddListener(HandleNext);
            _buttonNextNavigator.onClick.AddListener(HandleNext);
        }

        private void OnEnable()
        {
            // Runs on every enable, so returning to this screen, e.g. back from
            // SignUpUserInfoScreen, inserts the current auth email and sends another verification
            // email.
            _textLocalizer.ChangeId("lnch.LinkSentEmail", ServerService.AuthEmail);
            ServerService.SendEmailVerification();
        }
        #endregion Unity lifecycle

        #region Private
        private void HandleNext()
        {
            Go<SignUpUserInfoScreen>();
        }
        #endregion Private
    }
}
