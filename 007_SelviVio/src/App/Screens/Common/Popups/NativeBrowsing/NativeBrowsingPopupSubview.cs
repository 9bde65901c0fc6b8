/*
 * Shows a web page inside the popup, optionally with a bottom bar holding Go and Hide buttons.
 * Each Show removes any previous web view and stores new callbacks, then activates the popup. On
 * the next frame it builds a fresh web view object under this transform, fitted to the full
 * container or to the container without the bottom bar. Go runs onGo and then closes. Hide only
 * closes. Closing destroys the web view and runs onHide.
 */
using System;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.WebViewWrapper.Components;

namespace SelviVio.App.Screens.Common.Popups.NativeBrowsing
{
    public class NativeBrowsingPopupSubview : BasePopupSubview
    {
        [SerializeField]
        private RectTransform _transformsContainerFull;
        [SerializeField]
        private RectTransform _transformsContainerWithoutBottom;
        [SerializeField]
        private GameObject _gameObjectBottom;
        [SerializeField]
        private Button _buttonGo;
        [SerializeField]
        private Button _buttonHide;
        [SerializeField]
        private BaseTextLocalizer _textButtonGo;
        [SerializeField]
        private BaseTextLocalizer _textButtonHide;

        private Action _onHide;
        private Action _onGo;
        private GameObject _gameObjectCallavioWebView;
        private CallavioWebView _callavioWebView;


        /// <summary>
        /// Variant with the bottom bar: the web view uses the smaller container, and the two button
        /// labels are localized from the given ids.
        /// </summary>
        public void Show(string url, string buttonGoId, string buttonHideId, Action onGo, Action onHide = null)
        {
            _textButtonGo.ChangeId(buttonGoId);
            _textButtonHide.ChangeId(buttonHideId);
            Show(true, _transformsContainerWithoutBottom, url, onGo, onHide);
        }

        /// <summary>
        /// Variant without the bottom bar: the page fills the full container, and no callbacks are
        /// stored.
        /// </summary>
        public void Show(string url)
        {
            Show(false, _transformsContainerFull, url, null, null);
        }

        protected override void Awake()
        {
            base.Awake();

            _buttonGo.onClick.AddListener(DispatchGoAndHide);
            _buttonHide.onClick.AddListener(Hide);
        }

        /// <summary>
        /// The web view is torn down before onHide runs, so the callback sees it already gone.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            RemoveWebViewIfExist();

            _onHide?.Invoke();
        }

        private void Show(bool useBottom, RectTransform container, string url, Action onGo, Action onHide)
        {
            // Removing first means repeated Show calls keep at most one web view alive.
            RemoveWebViewIfExist();

            _onHide = onHide;
            _onGo = onGo;
            _gameObjectBottom.SetActive(useBottom);

            gameObject.SetActive(true);

            // for correct layout placing
            // need to wait frame to show WebView
            CoroutinesUtil.CallNextFrame(this, () =>
            {
                // The object is created inactive-free here but is switched off before the
                // component is added, so the component sees its URL and container before it is
                // enabled.
                _gameObjectCallavioWebView = new GameObject();
                _gameObjectCallavioWebView.transform.SetParent(transform);
                // for disable "camera - start loading" by OnEnabled automatically
                _gameObjectCallavioWebView.SetActive(false);

                _callavioWebView = _gameObjectCallavioWebView.AddComponent<CallavioWebView>();
                _callavioWebView.OnPageStarted += CallavioWebViewPageStartedHandler;

                _callavioWebView.Set(url);
                _callavioWebView.Set(container);

                // Activating the object only after both Set calls gives the component its URL and
                // layout when it enables.
                _gameObjectCallavioWebView.SetActive(true);
            });
        }

        private void RemoveWebViewIfExist()
        {
            if (_gameObjectCallavioWebView != null)
            {
                // Unsubscribing before Destroy, and nulling both references afterwards, makes a
                // second call a no-op.
                _callavioWebView.OnPageStarted -= CallavioWebViewPageStartedHandler;

                Destroy(_gameObjectCallavioWebView);
                _gameObjectCallavioWebView = null;
                _callavioWebView = null;
            }
        }

        private static void CallavioWebViewPageStartedHandler(string url)
        {
        }

        /// <summary>
        /// onGo runs before Hide, so it fires before the onHide that closing triggers.
        /// </summary>
        private void DispatchGoAndHide()
        {
            _onGo?.Invoke();
            
            Hide();
        }
    }
}
