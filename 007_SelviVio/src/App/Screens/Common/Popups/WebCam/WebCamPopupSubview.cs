/*
 * A camera capture popup. Show hides the preview container and starts a coroutine that opens the
 * default camera. The coroutine waits until the camera reports a usable frame size, then sizes the
 * preview to the camera's aspect ratio and reveals it. Taking a photo copies the current frame
 * into one reused texture, closes the popup, and hands that texture to the callback. Closing stops
 * the camera. The callback, texture and camera are static, so all instances share them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Common.Popups.WebCam
{
    public class WebCamPopupSubview : BasePopupSubview
    {
        /// <summary>
        /// The coroutine yields on this until the camera's reported width passes the threshold.
        /// Before that point the width and height do not describe real frames.
        /// </summary>
        private static readonly WaitUntil WaitUntil = new WaitUntil(() => _webCamTexture.width > 255);
        
        private static Action<Texture2D> _onPhoto;
        private static Texture2D _texture;
        private static WebCamTexture _webCamTexture;

        [SerializeField]
        private Button _buttonCancel;
        [SerializeField]
        private Button _buttonMakePhoto;
        [SerializeField]
        private GameObject _container;
        [SerializeField]
        private AspectRatioFitter _ratioFitter;
        [SerializeField]
        private RawImage _rawImage;


        public void Show(Action<Texture2D> onPhoto)
        {
            _onPhoto = onPhoto;
            _container.SetActive(false);
            gameObject.SetActive(true);
            StartCoroutine(WebCamCoroutine());
        }

        protected override void Awake()
        {
            base.Awake();

            _buttonCancel.onClick.AddListener(Hide);
            _buttonMakePhoto.onClick.AddListener(MakePhotoHandler);

            // A placeholder of 1x1. CopyPhotoTexture resizes it to the camera size on first use
            // and reuses it after that.
            _texture = new Texture2D(1, 1);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            StopWebCamIfNeed();
        }       

        /// <summary>
        /// The copy must come before Hide, because closing stops the camera and nulls
        /// _webCamTexture. The callback gets the shared texture, which the next photo overwrites.
        /// </summary>
        private void MakePhotoHandler()
        {   
            CopyPhotoTexture();
            Hide();
            _onPhoto(_texture);
        }

        private void StopWebCamIfNeed()
        {
            if (_webCamTexture != null)
            {
                _rawImage.texture = null;
                
                _webCamTexture.Stop();
                _webCamTexture = null;
            }
        }

        private IEnumerator WebCamCoroutine()
        {
            _webCamTexture = new WebCamTexture();
            _webCamTexture.Play();

            yield return WaitUntil;

            // A camera at 1280x720 gives an aspect ratio of about 1.78.
            _ratioFitter.aspectRatio = (float) _webCamTexture.width / _webCamTexture.height;
            _rawImage.texture = _webCamTexture;
            _container.SetActive(true);
        }

        private static void CopyPhotoTexture()
        {
            // The texture is resized only when the camera size differs, so repeated photos at the
            // same size keep the existing texture.
            if (_texture.width != _webCamTexture.width || _texture.height != _webCamTexture.height)
            {
                _texture.Resize(_webCamTexture.width, _webCamTexture.height);
            }

            TexturesUtil.ApplyColors(_texture, _webCamTexture.GetPixels32());
        }
    }
}
