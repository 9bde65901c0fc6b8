/*
 * Checks that the web view wrapper, set up while its object is inactive, does four things on
 * activation: it adds a WWebView, fits its margins to the target rect, opens the page and reports
 * that the page started. It also checks that the WWebView is removed once the object is
 * deactivated and a frame passes.
 */
using System.Collections.Generic;
using ICODES.STUDIO.WWebView;
using PrinoNo.WebViewWrapper.Components;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.Rendering
{
    public class WebViewTests
    {
        public WebViewTests() => World.Clear();

        [Fact]
        public void WebViewOpensItsPageOverItsRectAndGoesAwayOnDisable()
        {
            // A 400 x 300 rect centred at (600, 500) on an overlay canvas.
            var rect = (RectTransform)new GameObject("container", typeof(RectTransform)).transform;
            rect.sizeDelta = new Vector2(400, 300);
            rect.position = new Vector3(600, 500, 0);
            var started = new List<string>();

            // As the browsing popup does: set up while inactive, then activate.
            var go = new GameObject("web");
            go.SetActive(false);
            var view = go.AddComponent<CallavioWebView>();
            view.OnPageStarted += started.Add;
            view.Set("https://pages.example/start");
            view.Set(rect);
            go.SetActive(true);

            var webView = go.GetComponent<WWebView>();
            // The rect spans x 400 to 800 and y 350 to 650. That gives margins of 400 on the left,
            // Screen.height − 650 on the top, Screen.width − 800 on the right and 350 on the
            // bottom.
            Assert.Equal(new Vector4(400, Screen.height - 650, Screen.width - 800, 350), webView.Margins);
            Assert.Equal("https://pages.example/start", webView.Url);
            Assert.True(webView.IsShown);
            // The start event fires exactly once, with the set URL.
            Assert.Equal(new[] { "https://pages.example/start" }, started);

            go.SetActive(false);
            Host.Frame();
            // The check comes one frame after deactivation.
            Assert.Null(go.GetComponent<WWebView>());
        }
    }
}
