/*
 * Overlays a native web view on a RectTransform's screen area while enabled, and forwards each
 * navigation start as OnPageStarted. Set the url and rect before enabling; disabling destroys the
 * view, so each enable builds a new one.
 */
using System;
using ICODES.STUDIO.WWebView;
using UnityEngine;

namespace PrinoNo.WebViewWrapper.Components
{
    public class CallavioWebView : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private string _url;
        private readonly Vector3[] _fourCorners = new Vector3[4];

        private WWebView _wWebView;

        /// <summary>
        /// The no-op default subscriber lets Invoke run without a null check.
        /// </summary>
        public event Action<string> OnPageStarted = _ => { };
        public void Set(string url)
        {
            _url = url;
        }

        public void Set(RectTransform rectTransform)
        {
            _rectTransform = rectTransform;
        }

        private void OnEnable()
        {
            // Corners run bottom-left, top-left, top-right, bottom-right and are used as screen
            // pixels; a rect from x 100 to 500 on a 1920-wide screen gives margins 100 left, 1420
            // right.
            _rectTransform.GetWorldCorners(_fourCorners);
            var bottomLeft = _fourCorners[0];
            var topLeft = _fourCorners[1];
            var topRight = _fourCorners[2];
            var bottomRight = _fourCorners[3];
            var marginLeft = bottomLeft.x;
            // Screen y grows upward, so the top margin is measured down from the screen height.
            var marginTop = Screen.height - topLeft.y;
            var marginRight = Screen.width - topRight.x;
            var marginBottom = bottomLeft.y;
            _wWebView = gameObject.AddComponent<WWebView>();
            _wWebView.Initialize(
                new Vector4(
                    marginLeft, marginTop, marginRight, marginBottom)
                , Vector2.zero);
            _wWebView.OnStartNavigation += WWebViewStartNavigationHandler;
            _wWebView.Navigate(_url);
            _wWebView.Show();
        }

        private void WWebViewStartNavigationHandler(WWebView webview, string url)
        {
            OnPageStarted.Invoke(url);
        }

        private void OnDisable()
        {
            if (_wWebView != null)
            {
                // Unhooked before Destroy so the handler does not outlive the view.
                _wWebView.OnStartNavigation -= WWebViewStartNavigationHandler;
                Destroy(_wWebView);
                _wWebView = null;
            }
        }
    }
}
