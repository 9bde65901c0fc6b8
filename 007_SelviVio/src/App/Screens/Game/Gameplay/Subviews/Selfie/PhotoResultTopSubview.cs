/*
 * Displays a captured photo in a top panel with cancel and save buttons. Show activates the panel
 * before handing the texture to the fitter. Cancel hides the panel directly, while Save stores the
 * recorded photo through PhotoRecordingModule and then shows a confirmation message.
 */
using SelviVio.App.Constants;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Modules.PhotoRecording;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.UILib.Components.Fitting;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Selfie
{
    public class PhotoResultTopSubview : BaseTopSubview
    {
        [SerializeField]
        private RawImageFitter _rawImageFitter;

        [SerializeField]
        private Button _buttonCancel;

        [SerializeField]
        private Button _buttonSave;


        public void Show(Texture2D photo)
        {
            gameObject.SetActive(true);
            _rawImageFitter.SetTexture(photo);
        }


        protected override void Awake()
        {
            base.Awake();

            _buttonCancel.onClick.AddListener(Hide);
            _buttonSave.onClick.AddListener(SaveClickHandler);
        }


        private void SaveClickHandler()
        {
            PhotoRecordingModule.SaveRecordedPhoto();
            // Hide is handed to the message rather than called here, so the save click itself does
            // not close the panel.
            Message.Show(LocalizationIds.YourPhotoSaved, "cmn.Cool", Hide);
        }
    }
}
