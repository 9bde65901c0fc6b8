/*
 * Shows the app version and, on Next, restores any cached user. A signed-in user goes on to
 * account loading through LoadAccountAndHandle, and anyone else goes to WelcomeScreen.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Launching.Welcome;
using SelviVio.Core.Constants;
using SelviVio.Core.Services.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Launching.SelectLanguage
{
    public class SelectLanguageScreen : BaseLaunchingScreen
    {
        private const string VersionsTemplate = "v. {0}";

        #region Polias
        [SerializeField] private Button _buttonNext;
        [SerializeField] private TextMeshProUGUI _textVersions;
        #endregion Polias

        #region Unity lifecycle
        private void Awake()
        {
            // Fills the version into VersionsTemplate once, in Awake.
            _textVersions.text = string.Format(VersionsTemplate, Values.AppVersion);
            
            _buttonNext.onClick.AddListener(HandleNext);
        }
        #endregion Unity lifecycle

        #region Private
        private void HandleNext()
        {
            Loading.ShowMinimal(3f);
            ServerService.InitCachedUser(CachedUserHandler);
        }

        private void CachedUserHandler()
        {
            if (ServerService.ExistAuthUser)
            {
                // The loader is hidden only in the other branch; this path hands over with it
                // still shown.
                LoadAccountAndHandle();
            }
            else
            {
                Loading.Hide();
                Go<WelcomeScreen>();
            }
        }
        #endregion Private
    }
}
