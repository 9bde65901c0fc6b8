/*
 * Tests LoadingsModule fetching images and files over UnityWebRequest, with the test hosts mapped
 * to a new temporary folder. Dispose removes both the mappings and the folder. Photo tests build a
 * LoadingHelperUi around a hidden RawImage; setting an id and URL on it starts a load. Writing the
 * image file at a chosen moment then decides which try succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrinoNo.UILib.Components.Fitting;
using SelviVio.Core.Modules.Loadings;
using SelviVio.Core.Modules.Loadings.Components;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.Core
{
    /// <summary>
    /// LoadingsModule over the UnityWebRequest stand-in, whose hosts are mapped to a local folder.
    /// </summary>
    public class LoadingsTests : IDisposable
    {
        /// <summary>
        /// A new Guid gives each test instance its own folder, so files from one test never serve
        /// another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selvivio-core-tests", Guid.NewGuid().ToString("N"));

        public LoadingsTests()
        {
            World.Clear();
            Directory.CreateDirectory(_folder);
            // Both hosts point at the same folder, so img.example/x and cdn.example/x read the
            // same file.
            UnityWebRequest.MapHost("img.example", _folder);
            UnityWebRequest.MapHost("cdn.example", _folder);
        }

        public void Dispose()
        {
            // Passing null removes the mapping, so later tests cannot reach this deleted folder.
            UnityWebRequest.MapHost("img.example", null);
            UnityWebRequest.MapHost("cdn.example", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A 3 × 2 PNG; the loaded texture's size is checked against these numbers.
        /// </summary>
        private void WriteImage(string name) => File.WriteAllBytes(Path.Combine(_folder, name), new Texture2D(3, 2).EncodeToPNG());

        /// <summary>
        /// The photo object starts inactive, so activeSelf tells whether the helper has shown a
        /// loaded texture.
        /// </summary>
        private static LoadingHelperUi BuildPhoto(out GameObject photo, out RawImage image)
        {
            LoadingHelperUi helper = null;
            GameObject photoObject = null;
            RawImage rawImage = null;
            Host.Build(() =>
            {
                helper = World.Add<LoadingHelperUi>();
                rawImage = World.Add<RawImage>(helper.gameObject);
                photoObject = rawImage.gameObject;
                photoObject.SetActive(false);
                var fitter = photoObject.AddComponent<RawImageFitter>().Set("_rawImage", rawImage);
                helper.Set("_gameObjectPhoto", photoObject).Set("_rawImageFitterPhoto", fitter);
            });
            photo = photoObject;
            image = rawImage;
            return helper;
        }

        [Fact]
        public void APhotoIsQueuedRetriedTwoSecondsAfterAFailureAndShownOnceLoaded()
        {
            var helper = BuildPhoto(out var photo, out var image);

            // The file does not exist yet, so the first try fails and nothing is stored for the
            // id.
            helper.Set("u-loadings-1", "https://img.example/one.png");
            Host.Frames(3);
            Assert.Null(LoadingsModule.GetBy("u-loadings-1"));
            WriteImage("one.png");

            // 3 + 55 frames fall short of the two-second retry; the next ten frames reach it.
            Host.Frames(55);
            Assert.False(photo.activeSelf);
            Assert.True(Host.FramesUntil(() => photo.activeSelf, 10));
            Assert.Equal(new Vector2Int(3, 2), new Vector2Int(image.texture.width, image.texture.height));
            Assert.Equal("https://img.example/one.png", LoadingsModule.GetUrlBy("u-loadings-1"));

            // Cleaning the id hides the photo.
            LoadingsModule.Clean("u-loadings-1");
            Assert.False(photo.activeSelf);
        }

        [Fact]
        public void AnIdIsGivenUpAfterThreeFailedTries()
        {
            // No file exists for the first 150 frames, which span all three tries.
            BuildPhoto(out var photo, out _).Set("u-loadings-2", "https://img.example/two.png");
            // Tries at about 0 s, 2 s and 4 s.
            Host.Frames(150);
            WriteImage("two.png");

            // Three hundred frames after the file appears, nothing has loaded, so no fourth try
            // was made.
            Host.Frames(300);
            Assert.False(photo.activeSelf);
            Assert.Null(LoadingsModule.GetBy("u-loadings-2"));
        }

        [Fact]
        public void AnIdCleanedWhileItsLoadIsInFlightDoesNotGetItsTextureBack()
        {
            WriteImage("three.png");
            BuildPhoto(out var photo, out _).Set("u-loadings-3", "https://img.example/three.png");
            Host.Frame();

            // The load started one frame earlier is still running when the id is cleaned.
            LoadingsModule.Clean("u-loadings-3");
            Host.Frames(10);

            Assert.Null(LoadingsModule.GetBy("u-loadings-3"));
            Assert.False(photo.activeSelf);
        }

        [Fact]
        public void AFileIsFetchedWithItsProgressOrFails()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "Settings"));
            File.WriteAllText(Path.Combine(_folder, "Settings", "ProdOSX"), "https://store.example\n3.54.2");
            var progress = new List<float>();
            string text = null;
            var failed = false;

            LoadingsModule.Load("https://cdn.example/Settings/ProdOSX", progress.Add, handler => text = handler.text, () => failed = true);
            // A missing file takes the failure callback; this call passes no progress callback.
            LoadingsModule.Load("https://cdn.example/Settings/Missing", null, _ => { }, () => failed = true);
            Host.Frames(3);

            Assert.Equal("https://store.example\n3.54.2", text);
            // Progress is reported from 0 to 1 inclusive.
            Assert.Equal(0f, progress[0]);
            Assert.Equal(1f, progress[^1]);
            Assert.True(failed);
        }
    }
}
