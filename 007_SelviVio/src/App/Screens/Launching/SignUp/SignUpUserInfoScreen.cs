/*
 * Account-info step of sign-up: back returns to the confirm-email screen, and GoNextScreen,
 * overridden from BaseUpdateAccountScreen, sends the user to the profile photo screen.
 */
using SelviVio.App.Screens.Launching.Profile;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.SignUp
{
    public class SignUpUserInfoScreen : BaseUpdateAccountScreen
    {
        #region Polias
        [SerializeField] private Button _buttonBack;
        #endregion Polias

        #region Unity lifecycle
        protected override void Awake()
        {
            base.Awake();
            _buttonBack.onClick.AddListener(Go<SignUpConfirmEmailScreen>);
        }
        #endregion Unity lifecycle

        #region Protected
        protected override void GoNextScreen()
        {
            Go<ProfilePhotoScreen>();
        }
        #endregion Protected
    }
}
