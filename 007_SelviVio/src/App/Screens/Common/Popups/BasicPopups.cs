/*
 * Publishes the scene's shared popup instances through static properties, so any code can call
 * them as BasicPopups.Confirm, BasicPopups.Message and so on, or import them with using static.
 * The instances are set on this component in the inspector, and Awake copies each one into its
 * static property. Until that Awake has run, every property is null, so code that opens popups
 * must run after it. If a second BasicPopups wakes up, its references replace the earlier ones,
 * because the properties keep only the last assignment.
 */
using SelviVio.App.Screens.Common.Popups.Confirm;
using SelviVio.App.Screens.Common.Popups.CropTexture;
using SelviVio.App.Screens.Common.Popups.Dialog;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Screens.Common.Popups.Message;
using SelviVio.App.Screens.Common.Popups.NativeBrowsing;
using SelviVio.App.Screens.Common.Popups.WebCam;
using UnityEngine;

namespace SelviVio.App.Screens.Common.Popups
{
    public class BasicPopups : MonoBehaviour
    {
        [SerializeField]
        private ConfirmPopupSubview _confirmPopup;
        [SerializeField]
        private CropTexturePopupSubview _cropTexturePopup;
        [SerializeField]
        private DialogPopupSubview _dialogPopup;
        [SerializeField]
        private LoadingPopupSubview _loadingPopup;
        [SerializeField]
        private MessagePopupSubview _messagePopup;
        [SerializeField]
        private NativeBrowsingPopupSubview _nativeBrowsingPopup;
        [SerializeField]
        private WebCamPopupSubview _webCamPopup;


        public static ConfirmPopupSubview Confirm { get; private set; }

        public static CropTexturePopupSubview CropTexture { get; private set; }

        public static DialogPopupSubview Dialog { get; private set; }

        public static LoadingPopupSubview Loading { get; private set; }

        public static MessagePopupSubview Message { get; private set; }

        public static NativeBrowsingPopupSubview NativeBrowsing { get; private set; }

        public static WebCamPopupSubview WebCam { get; private set; }


        private void Awake()
        {
            Confirm = _confirmPopup;
            CropTexture = _cropTexturePopup;
            Dialog = _dialogPopup;
            Loading = _loadingPopup;
            Message = _messagePopup;
            NativeBrowsing = _nativeBrowsingPopup;
            WebCam = _webCamPopup;
        }
    }
}
