// Stand-in for ICODES.STUDIO's WWebView component: an embedded browser view that here opens
// nothing. It keeps the margins it was given, the URL it was sent to and whether it is shown;
// Navigate reports the start of the navigation through OnStartNavigation.
using UnityEngine;

namespace ICODES.STUDIO.WWebView
{
    public delegate void WWebViewDelegate(WWebView webView, string url);

    public class WWebView : MonoBehaviour
    {
        public event WWebViewDelegate OnStartNavigation;

        public bool IsInitialized { get; private set; }

        /// <summary>Left, top, right, bottom margins from the screen edges, in pixels.</summary>
        public Vector4 Margins { get; private set; }

        /// <summary>The second value given to Initialize (kept; its meaning is not used here).</summary>
        public Vector2 Size { get; private set; }

        public string Url { get; private set; }

        public bool IsShown { get; private set; }

        public bool Initialize(Vector4 margins, Vector2 size)
        {
            Margins = margins;
            Size = size;
            IsInitialized = true;
            return true;
        }

        public void Navigate(string url)
        {
            Url = url;
            OnStartNavigation?.Invoke(this, url);
        }

        public void Show() => IsShown = true;

        public void Hide() => IsShown = false;

        private void OnDestroy()
        {
            IsShown = false;
        }
    }
}
