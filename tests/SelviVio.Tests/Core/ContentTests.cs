/*
 * Drives ContentService through an event's content steps. Each test registers assets and scenes by
 * address, wraps its steps into a ContentStepsObject, and points the event at it through
 * PrepareEvent. It then calls LoadToNextScene or ResumeLoading and advances frames until the
 * expected scene, localization row or cache clear appears. ContentService keeps its progress in
 * static properties, so the constructor resets them through reflection before every test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PrinoNo.AddressablesLib.Model.Data;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.Localization.Model.Data;
using SelviVio.Core.Services.Content;
using SelviVio.Core.Services.Content.Model.Data;
using SelviVio.Core.Services.Content.Model.Enumerations;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using SelviVio.Tests.AppLaunch;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.Core
{
    using Addressables = UnityEngine.AddressableAssets.Addressables;

    /// <summary>
    /// ContentService walking an event's content steps through the Addressables stand-in.
    /// </summary>
    public class ContentTests
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so every test starts from cleared statics and
        /// an empty world.
        /// </summary>
        public ContentTests()
        {
            World.Clear();
            FreshRun();
            // A frame first, so that awaits in the game code resume on the main thread as in Unity.
            Host.Frame();
        }

        /// <summary>ContentService keeps its steps in statics for the whole run; each test starts as a new run does.</summary>
        private static void FreshRun()
        {
            // Reflection does the resets because the properties are static and non-public. If a
            // name no longer exists, GetProperty returns null and the call throws.
            void SetStatic(string property, object value) =>
                typeof(ContentService).GetProperty(property, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

            ((List<ContentStepData>)typeof(ContentService).GetProperty("Steps", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            // These are the values that a fresh run starts from.
            SetStatic("LastSuccessSceneStep", 0);
            SetStatic("CurrentNonSceneStep", -1);
            SetStatic("TargetSceneStep", 0);
            SetStatic("NeedSceneCoroutine", false);
            SetStatic("NumFails", 0);
        }

        /// <summary>
        /// Puts the given steps, in order, into a ContentStepsObject registered under stepsAddress,
        /// then makes that address the event's content steps address.
        /// </summary>
        private static void PrepareEvent(string stepsAddress, params ContentStepData[] steps)
        {
            var stepsObject = ScriptableObject.CreateInstance<ContentStepsObject>();
            stepsObject._steps = new List<ContentStepData>(steps);
            Addressables.RegisterAsset(stepsAddress, stepsObject);
            SharedModel.PrepareEventWith(new StartEventData { _contentStepsAddress = stepsAddress });
        }

        /// <summary>
        /// Builds a step that loads the scene registered under the given key.
        /// </summary>
        private static ContentStepData SceneStep(string key) => new ContentStepData { _stepKind = StepKind.Scene, _sceneReference = new AssetReference(key) };

        [Fact]
        public void EachLoadRunsTheStepsUpToTheNextSceneAndUnloadsThePreviousScene()
        {
            // The localization row content.title with the value Stage becomes readable only after
            // the content-object step runs.
            var localization = ScriptableObject.CreateInstance<LocalizationObject>().Set("_textAsset", new TextAsset("content.title\tStage"));
            Addressables.RegisterAsset("content-localization-guid", localization);
            Addressables.RegisterAsset("content-dependency", new TextAsset("bytes"));
            Addressables.RegisterScene("content-scene-a", () => new GameObject("ContentSceneA"));
            Addressables.RegisterScene("content-scene-b", () => new GameObject("ContentSceneB"));
            PrepareEvent("content-steps",
                new ContentStepData { _stepKind = StepKind.ContentObject, _contentReference = new AssetReferenceT<BaseContentObject>("content-localization-guid") },
                new ContentStepData { _stepKind = StepKind.Dependencies, _dependencies = new TextAsset("content-dependency\r\n\ncontent-scene-b\n") },
                SceneStep("content-scene-a"),
                SceneStep("content-scene-b"));

            // The first call runs the localization step, the dependencies step and scene a, then
            // stops there.
            ContentService.LoadToNextScene();
            Assert.True(Host.FramesUntil(() => GameObject.Find("ContentSceneA") != null, 20));
            Assert.Equal("Stage", LocalizationModule.GetLocalizationFor("content.title"));
            Assert.Equal("content-scene-a", SceneManager.GetActiveScene().name);
            Host.Frames(5);
            // Five more frames go by, and scene b has still not been loaded, even though it
            // appears in the dependency list.
            Assert.Null(GameObject.Find("ContentSceneB"));

            ContentService.LoadToNextScene();
            // The second call loads scene b and unloads scene a.
            Assert.True(Host.FramesUntil(() => GameObject.Find("ContentSceneB") != null && GameObject.Find("ContentSceneA") == null, 20));
            Assert.Equal("content-scene-b", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void EverySecondFailureAsksTheUserAndTheNinthClearsTheCacheAndRetries()
        {
            // content-scene-late is not registered yet, so every attempt to load it fails.
            PrepareEvent("content-steps-late", SceneStep("content-scene-late"));
            var asked = 0;
            Action handler = () => asked++;
            ContentService.OnLoadingFail += handler;
            // Baseline for the cache-clear count, since earlier tests in the process may already
            // have cleared the cache.
            var clears = Caching.ClearCount;

            ContentService.LoadToNextScene();
            for (var i = 1; i <= 4; i++)
            {
                // Loading waits for the user's "try again" after every second failure.
                Assert.True(Host.FramesUntil(() => asked == i, 100));
                // Sixty frames with no new prompt show that loading is waiting for ResumeLoading.
                Host.Frames(60);
                Assert.Equal(i, asked);
                ContentService.ResumeLoading();
            }
            // Eight failures (4 prompts × 2) have not cleared the cache.
            Assert.Equal(clears, Caching.ClearCount);

            // The 9th failure clears the cache and retries by itself; the 10th asks again.
            Assert.True(Host.FramesUntil(() => Caching.ClearCount == clears + 1, 100));
            // The cache clear at the ninth failure does not raise another prompt.
            Assert.Equal(4, asked);
            Assert.True(Host.FramesUntil(() => asked == 5, 45));
            ContentService.OnLoadingFail -= handler;

            // Once the scene is registered, resuming succeeds, and the failure cycle ends with the
            // scene loaded.
            Addressables.RegisterScene("content-scene-late", () => new GameObject("ContentSceneLate"));
            ContentService.ResumeLoading();
            Assert.True(Host.FramesUntil(() => GameObject.Find("ContentSceneLate") != null, 20));
        }

        [Fact]
        public void TheCacheIsClearedOnceForANewAppVersion()
        {
            var values = LocalModel.GetOrInit<SpecialValuesData>();
            // An old version string makes the first Init take the new-version path.
            values.LastContentVersion = "0.0.1";
            var clears = Caching.ClearCount;

            ContentService.Init();
            ContentService.Init();

            // The first Init clears the cache and stores AppVersion, so the second Init finds the
            // version already matching and clears nothing.
            Assert.Equal(clears + 1, Caching.ClearCount);
            Assert.Equal(Values.AppVersion, values.LastContentVersion);
        }

        [Fact]
        public void ThePlayersEventStepsAddTheGameScenesRowsThatTheFirstTableLacks()
        {
            // A new run starts with an empty table; the runs before it in this process have added to it.
            ((System.Collections.IDictionary)typeof(LocalizationModule).GetField("LocalizationTable", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null).Get("_localizationRowById")).Clear();
            // Launch.Start runs the app's start-up; the finally block stops it even when an
            // assertion fails.
            Launch.Start();
            try
            {
                // A key with no row comes back unchanged, so this shows the row is missing before
                // the event steps run.
                Assert.Equal("cmn.Searching...", LocalizationModule.GetLocalizationFor("cmn.Searching..."));
                SharedModel.PrepareEventWith(new StartEventData { _contentStepsAddress = "Content/Steps" });
                // ResumeLoading walks the steps at Content/Steps, and their localization adds the
                // row.
                ContentService.ResumeLoading();
                Assert.True(Host.FramesUntil(() => LocalizationModule.GetLocalizationFor("cmn.Searching...") != "cmn.Searching...", 20));
            }
            finally
            {
                Launch.Stop();
            }
        }
    }
}
