/*
 * Shows the signed-in account's name, info line and custom photo. It lets the user add or delete
 * the photo, edit info, delete the account, sign out or move on to events. Every photo change
 * passes through ChangePhotoUrl, which stores the URL in the account, saves it to the server and
 * refreshes the buttons and loader. On desktop builds with no photo, a photo is requested from the
 * server on enable and whenever the app regains focus. Failures from the server and from the
 * add-photo subview go to the shared HandleFail.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Launching.EditInfo;
using SelviVio.App.Screens.Launching.Events;
using SelviVio.App.Screens.Launching.Profile.Subviews;
using SelviVio.App.Screens.Launching.Welcome;
using SelviVio.Core.Modules.Loadings;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Enumerations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

using static SelviVio.Core.Model.Users.Utils.UserInfoUtil;

namespace SelviVio.App.Screens.Launching.Profile
{
    public class ProfilePhotoScreen : BaseLaunchingScreen
    {
        #region Polias
        [SerializeField] private AddPhotoSubview _addPhotoSubview;
        [SerializeField] private Button _buttonAddPhoto;
        [SerializeField] private Button _buttonBack;
        [SerializeField] private Button _buttonDeleteAccount;
        [SerializeField] private Button _buttonDeletePhoto;
        [SerializeField] private Button _buttonEditInfo;
        [SerializeField] private Button _buttonNext;
        [SerializeField] private Button _buttonNextNavigator;
        [SerializeField] private LoadingHelperUi _loadingHelper;
        [SerializeField] private TMP_Text _textName;
        [SerializeField] private TMP_Text _textInfo;
        #endregion Polias
        
        /// <summary>
        /// A null or empty URL counts as no photo, since a null length compares as false.
        /// </summary>
        private static bool HasPhoto => ServerService.Account.CustomPhotoUrl?.Length > 0;
        /// <summary>
        /// Cache key for the loaded photo, built from the auth user id; it is used both to show the
        /// photo and to clean it on delete.
        /// </summary>
        private static string PhotoId => "u" + ServerService.AuthUserId;

        #region Unity lifecycle
        private void Awake()
        {
            _addPhotoSubview.OnFail += HandleFail;
            _addPhotoSubview.OnPhotoUrl += ChangePhotoUrl;
            
            _buttonAddPhoto.onClick.AddListener(_addPhotoSubview.Show);
            _buttonBack.onClick.AddListener(BackHandler);
            _buttonDeleteAccount.onClick.AddListener(DeleteAccountHandler);
            _buttonDeletePhoto.onClick.AddListener(DeletePhotoHandler);
            _buttonEditInfo.onClick.AddListener(Go<EditInfoScreen>);
            _buttonNext.onClick.AddListener(NextHandler);
            _buttonNextNavigator.onClick.AddListener(NextHandler);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                RequestPhotoFromFbIfNeed();
            }
        }

        private void OnEnable()
        {
            UpdatePhotoRelated();
            UpdateInfo();
            RequestPhotoFromFbIfNeed();
        }
        #endregion Unity lifecycle

        #region Private
        private void RequestPhotoFromFbIfNeed()
        {
            if (ApplicationUtil.IsDesktopCompilationPlatform && !HasPhoto)
            {
                ServerService.RequestPhotoFromFb(ChangePhotoUrl);
            }
        }

        private void BackHandler()
        {
            // Going back signs the user out, so WelcomeScreen starts unauthenticated.
            ServerService.SignOut();
            Go<WelcomeScreen>();
        }

        private void NextHandler()
        {
            GoNext();
        }

        private void GoNext()
        {
            Go<EventsScreen>();
        }

        private void UpdatePhotoRelated()
        {
            var url = ServerService.Account.CustomPhotoUrl;
            // With no photo the loader gets an empty id, and only one of the add and delete
            // buttons is active at a time.
            var id = HasPhoto ? PhotoId : string.Empty;
            _buttonAddPhoto.gameObject.SetActive(!HasPhoto);
            _buttonDeletePhoto.gameObject.SetActive(HasPhoto);
            // The current image is hidden before the new id and URL are set.
            _loadingHelper.HidePhoto();
            _loadingHelper.Set(id, url);
        }
        
        private void UpdateInfo()
        {
            _textName.text = ServerService.Account.Name;
            _textInfo.text = GetInfo(ServerService.Account.Position, ServerService.Account.Company);
        }

        private void DeleteAccountHandler()
        {
            Confirm.Show("lnch.SureDeleteAccount", DeleteAccountConfirmHandler);
        }

        private void DeleteAccountConfirmHandler()
        {
            Loading.ShowMinimal(3f);
            ServerService.DeleteAccount(DeleteAccountSuccessHandler, null, HandleFail);
        }

        private void DeleteAccountSuccessHandler()
        {
            Loading.Hide();
            // The welcome screen is opened through the popup's action rather than at once.
            Message.Show("lnch.AccountDeleted", "cmn.Ok", Go<WelcomeScreen>);
        }

        private void DeletePhotoHandler()
        {
            Confirm.Show("lnch.SureDeletePhoto", DeletePhotoConfirmHandler);
        }

        private void DeletePhotoConfirmHandler()
        {
            // The cached image under PhotoId is removed, then an empty URL is saved, which makes
            // HasPhoto false and shows the add button again.
            LoadingsModule.Clean(PhotoId);
            ChangePhotoUrl(string.Empty);
        }

        private void ChangePhotoUrl(string photoUrl)
        {
            photoUrl = photoUrl.Replace("http://", "https://");
            
            ServerService.Account.CustomPhotoUrl = photoUrl;
            ServerService.UpdateAccount();
            UpdatePhotoRelated();
        }
        #endregion Private
    }
}
