/*
 * Lets the player set a profile photo from the camera, from a file or gallery, or from Facebook,
 * and reports the resulting image URL through OnPhotoUrl. Each button checks the platform and
 * picks a desktop or mobile route. Camera and file routes lead to HandlePhotoFor, which loads the
 * image and opens a crop popup. CropHandler then uploads the cropped texture, and a successful
 * upload hides the loading popup, raises OnPhotoUrl and hides the view.
 */
using System;
using SelviVio.App.Modules.Launcher;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Enumerations;
using SelviVio.Core.Services.Server.Model.Utils;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Launching.Profile.Subviews
{
    public class AddPhotoSubview : BaseSubview
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without null checks.
        /// </summary>
        public event Action<ServerFailKind> OnFail = kind => {};
        public event Action<string> OnPhotoUrl = url => {};

        /// <summary>
        /// Crop target size passed to the crop popup, so an uploaded avatar is cropped to 128 by
        /// 128.
        /// </summary>
        private static readonly Vector2Int Size = new Vector2Int(128, 128);
        private const string DefaultName = "Photo.png";

        [SerializeField] private Button _buttonCamera;
        [SerializeField] private Button _buttonCancel;
        [SerializeField] private Button _buttonChoose;
        [SerializeField] private Button _buttonFb;
        
        
        public void Show ()
        {
            gameObject.SetActive(true);
        }
        
        
        protected override void Awake ()
        {
            base.Awake();
            _buttonCamera.onClick.AddListener(CameraHandler);
            _buttonCancel.onClick.AddListener(Hide);
            _buttonChoose.onClick.AddListener(ChooseHandler);
            _buttonFb.onClick.AddListener(FbHandler);
            // The Facebook button is shown only when the launch data does not disable Facebook.
            _buttonFb.gameObject.SetActive(!LauncherModule.LaunchingData.DisableFb);
        }
        
        
        private void CameraHandler ()
        {
            if (ApplicationUtil.IsDesktopCompilationPlatform) MakePhotoDesktop();
            else MakePhotoMobile();
        }

        
        private void MakePhotoDesktop ()
        {
            PopupsUtil.ShowWebCamIfCan(HandlePhotoFor);
        }

        
        private void MakePhotoMobile ()
        {
            NativeCamera.TakePicture(HandlePhotoFor, -1, false, NativeCamera.PreferredCamera.Front);
        }

        
        private void ChooseHandler ()
        {
            if (ApplicationUtil.IsDesktopCompilationPlatform) ChoosePhotoDesktop();
            else ChoosePhotoMobile();            
        }


        private void ChoosePhotoDesktop ()
        {
            string title = LocalizationModule.GetLocalizationFor("lnch.ChoosePhoto");
            string extension = string.Empty;
            var path = Crosstales.FB.FileBrowser.Instance.OpenSingleFile(title, string.Empty, DefaultName, extension);
            HandlePhotoFor(path);
        }

        
        private void ChoosePhotoMobile ()
        {
            NativeGallery.GetImageFromGallery(HandlePhotoFor);
        }

        
        private void FbHandler ()
        {
            if (ApplicationUtil.IsDesktopCompilationPlatform)
            {
                var tag = ServerService.Account.Name;
                // Any localization id other than 1 counts as English for the server URL.
                var isEn = LocalizationModule.CurrentLocalizationId != 1;
                var url = ServerService.GetAddPhotoFromFbUrl(tag, isEn);
                // On desktop the photo is set through a server page opened in the browser, so
                // OnPhotoUrl is not raised on this route.
                Hide();
                Application.OpenURL(url);
                return;
            }
            // On mobile the Facebook picture URL is dispatched directly, without cropping or
            // uploading.
            FacebookApiUtil.GetProfilePicture(DispatchUrlAndHide);
        }

        
        private void HandlePhotoFor (string path)
        {
            // File.Exists is false for a null or missing path, so nothing happens.
            if (!System.IO.File.Exists(path))
            {
                return;
            }

            var texture = NativeGallery.LoadImageAtPath(path);
            if (texture != null)
            {
                HandlePhotoFor(texture);
                return;
            }
            
            // The file exists but could not be loaded as a texture, so the user gets a message
            // instead.
            BasicPopups.Message.Show("lnch.BetterImageFile", "cmn.Ok");
        }

        
        private void HandlePhotoFor (Texture2D texture)
        {
            BasicPopups.CropTexture.Show(Size, texture, CropHandler);
        }

        
        private void CropHandler (Texture2D texture)
        {
            BasicPopups.Loading.ShowMinimal();
            // Referencing OnFail inside the class passes the handlers subscribed right now, so
            // ones added later are not called for this upload.
            ServerService.UploadAvatar(texture, UploadSuccessHandler, null, OnFail);
        }

        
        private void UploadSuccessHandler (string url)
        {
            BasicPopups.Loading.Hide();
            DispatchUrlAndHide(url);
        }
        
        
        /// <summary>
        /// Raises the URL before hiding, so subscribers receive it while the view is still active.
        /// </summary>
        private void DispatchUrlAndHide (string url)
        {
            OnPhotoUrl(url);
            Hide();
        }
    }
}
