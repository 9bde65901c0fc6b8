/*
 * Wraps two native web view calls for managed code: ShowWith passes a URL and a relative rectangle
 * to the native library and returns its handle, which Hide hands back to hide that view.
 */
using System;
using System.Runtime.InteropServices;

namespace PrinoNo.MacWebView
{

    public static class MacWebViewBridge
    {
        /// <summary>
        /// Both imports bind to this native library name.
        /// </summary>
        private const string DllName = "WebViewWrapper";
        [DllImport(DllName)]
        static extern IntPtr showWith(string url, float relativeX, float relativeY, float relativeWidth, float relativeHeight);

        [DllImport(DllName)]
        static extern void hide(IntPtr wrapper);

        public static IntPtr ShowWith(string url, float relativeX, float relativeY, float relativeWidth, float relativeHeight)
        {
            return showWith(url, relativeX, relativeY, relativeWidth, relativeHeight);
        }

        public static void Hide(IntPtr wrapper)
        {
            hide(wrapper);
        }
    }
}
