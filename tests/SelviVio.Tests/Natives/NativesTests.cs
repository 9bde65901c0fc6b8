/*
 * Calls the native wrapper libraries directly: the downloads folder path, a web view opened and
 * hidden, and a microphone permission request whose answer arrives through ThreadHelper on a later
 * frame.
 */
using System;
using System.IO;
using PrinoNo.AssFramework.App;
using PrinoNo.CoreLib.Components.Helpers;
using PrinoNo.FoldersLib;
using PrinoNo.MacWebView;
using PrinoNo.PermissionsLib;
using UnityEngine;
using Xunit;

namespace SelviVio.Tests.Natives
{
    public class NativesTests
    {
        [Fact]
        public void FoldersAndWebViewWrappersReachTheirNativeLibraries()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            Assert.Equal(Path.Combine(home, "Downloads"), FoldersWrapper.GetDownloadsPath());

            var view = MacWebViewBridge.ShowWith("https://app-host.example/page", 0.1f, 0.1f, 0.8f, 0.8f);
            // A non-zero native handle shows that the view was created; the same handle is passed
            // to Hide.
            Assert.NotEqual(IntPtr.Zero, view);
            MacWebViewBridge.Hide(view);
        }

        [Fact]
        public void GrantedMicrophoneAnswersOnTheMainThreadInTheNextFrame()
        {
            World.Clear();
            // ThreadHelper must exist before the request so the native answer can be delivered on
            // the main thread.
            ThreadHelper.CreateInstanceIfNotYet();
            string result = null;
            PermissionsWrapper.RequestMicrophone(() => result = "granted", () => result = "refused");
            // No answer is expected right after the request; it arrives only once a frame runs.
            Assert.Null(result);

            Host.Frame();
            Assert.Equal("granted", result);
        }
    }
}
