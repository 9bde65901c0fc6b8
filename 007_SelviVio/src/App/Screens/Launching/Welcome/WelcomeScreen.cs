/*
 * Entry screen that offers sign-up, log-in, or guest access, and goes to the chosen screen
 * directly.
 */
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.LogIn;
using SelviVio.App.Screens.Launching.SignUp;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.Welcome
{
    public class WelcomeScreen : BaseLaunchingScreen
    {
        [SerializeField] private Button _buttonSignUp;
        [SerializeField] private Button _buttonLogIn;
        [SerializeField] private Button _buttonAsGuest;

        private void Awake()
        {
            _buttonSignUp.onClick.AddListener(this.Go<SignUpEmailPassScreen>);
            _buttonLogIn.onClick.AddListener(this.Go<LogInScreen>);
            // The guest path calls no account request and skips the launch base class's account
            // checks.
            _buttonAsGuest.onClick.AddListener(this.Go<EventsScreen>);
        }
    }
}
