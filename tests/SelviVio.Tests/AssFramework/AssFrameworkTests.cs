/*
 * Tests the framework's building blocks one by one on a cleared world: the app's prepare and
 * launch steps with its screens manager, the player loop's update lists, the cameras module's
 * anchors and modes, config lookup, resolution filtering, and debug shortcuts filtered by level.
 * The nested types are small fixtures. TestApp records its lifecycle, TestScreen points screens at
 * TestApp's manager, and Looped counts update calls. Static modules are cleaned up at the end of
 * the tests that register into them.
 */
using System.Collections.Generic;
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using PrinoNo.AssFramework.App.Screens;
using PrinoNo.AssFramework.App.Screens.ScreensManager;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace SelviVio.Tests.AssFramework
{
    public class AssFrameworkTests
    {
        public AssFrameworkTests() => World.Clear();

        /// <summary>
        /// Records the order of PrepareApp and LaunchApp. The prepare entry also records whether
        /// ScreensManager was still null at that time.
        /// </summary>
        public class TestApp : BaseApp
        {
            public readonly List<string> Steps = new List<string>();

            protected override void PrepareApp() => Steps.Add("prepare:" + (ScreensManager == null));

            protected override void LaunchApp()
            {
                Steps.Add("launch");
                // Hiding every screen first leaves FirstScreen as the only active one, as the test
                // asserts.
                ScreensManager.HideAll();
                ScreensManager.Show<FirstScreen>();
            }
        }

        public abstract class TestScreen : BaseScreen
        {
            /// <summary>
            /// Screens get their manager from the running TestApp through BaseApp, so they need a
            /// TestApp to exist.
            /// </summary>
            protected override IScreensManager ScreensManager => BaseApp.GetScreensManager<TestApp>();
        }

        public class FirstScreen : TestScreen
        {
            /// <summary>
            /// Go hides this screen and shows SecondScreen, according to the activeSelf checks
            /// after Next.
            /// </summary>
            public void Next() => Go<SecondScreen>();
        }

        public class SecondScreen : TestScreen
        {
        }

        [Fact]
        public void AppPreparesThenShowsItsScreensThroughItsManager()
        {
            TestApp app = null;
            FirstScreen first = null;
            SecondScreen second = null;
            // The app, its manager and both screens are created inside Host.Build; the screens are
            // added on the manager's object.
            Host.Build(() =>
            {
                app = new GameObject("app").AddComponent<TestApp>();
                var manager = World.Add<DefaultScreensManager>(app.gameObject);
                first = World.Add<FirstScreen>(manager.gameObject);
                second = World.Add<SecondScreen>(manager.gameObject);
            });

            Host.Frame();
            // "prepare:True" shows that prepare ran before launch, while the manager was not yet
            // available.
            Assert.Equal(new[] { "prepare:True", "launch" }, app.Steps);
            Assert.True(BaseApp.Exists<TestApp>());
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);

            first.Next();
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);
        }

        /// <summary>
        /// Counts calls from each loop. When Throw is set, ProcessUpdate counts first and then
        /// throws.
        /// </summary>
        private class Looped : IUpdateLooped, ILateUpdateLooped
        {
            public int Updates;
            public int LateUpdates;
            public bool Throw;

            public void ProcessUpdate()
            {
                Updates++;
                if (Throw) throw new System.InvalidOperationException();
            }

            public void ProcessLateUpdate() => LateUpdates++;
        }

        [Fact]
        public void PlayerLoopCallsRegisteredObjectsEachFrameUntilRemoved()
        {
            // The throwing object is registered before the counting one. Two updates on looped
            // show that the exception does not stop later entries.
            var faulty = new Looped { Throw = true };
            var looped = new Looped();
            PlayerLoopModule.Add((IUpdateLooped)faulty);
            PlayerLoopModule.Add((IUpdateLooped)looped);
            PlayerLoopModule.Add((ILateUpdateLooped)looped);

            Host.Frames(2);
            Assert.Equal(2, looped.Updates);
            Assert.Equal(2, looped.LateUpdates);

            // Only the update registration is removed, so the next frame adds a late update (3)
            // but no update (stays 2).
            PlayerLoopModule.Remove((IUpdateLooped)looped);
            PlayerLoopModule.Remove((IUpdateLooped)faulty);
            Host.Frame();
            Assert.Equal(2, looped.Updates);
            Assert.Equal(3, looped.LateUpdates);
            // PlayerLoopModule is static, so the remaining registration is removed to keep other
            // tests clean.
            PlayerLoopModule.Remove((ILateUpdateLooped)looped);
        }

        [Fact]
        public void CamerasFollowTheirAnchorsAndModesSwitch()
        {
            Camera camera = null;
            CamerasModule module = null;
            Host.Build(() =>
            {
                camera = World.Add<Camera>();
                // Kind Main ties this camera and its transform to the module through the
                // CameraHolder on the same object.
                var data = new CameraData { _cameraKind = CameraKind.Main, _camera = camera, _transform = camera.transform };
                camera.gameObject.AddComponent<CameraHolder>()._data = data;
                module = World.Add<CamerasModule>();
            });
            var anchor = new GameObject("anchor").transform;
            anchor.position = new Vector3(1, 2, 3);
            var updated = 0;
            CamerasModule.OnCameraPoseUpdated += _ => updated++;
            // The anchor is at (1, 2, 3); one frame later the main camera sits on it and counts as
            // moved.
            CamerasModule.SetCameraAnchor(CameraKind.Main, anchor);

            Host.Frame();
            Assert.Equal(new Vector3(1, 2, 3), camera.transform.position);
            Assert.True(CamerasModule.WasPoseChanged(camera));
            Assert.True(CamerasModule.TryGetMainCamera(out var main));
            Assert.Same(camera, main);

            // The default mode is Drone and the current mode is Selfie; resetting to default then
            // gives Drone.
            CamerasModule.ChangeDefaultMode(CameraMode.Drone);
            CamerasModule.ChangeCurrentMode(CameraMode.Selfie);
            Assert.True(CamerasModule.IsSelfieMode);
            CamerasModule.ChangeCurrentModeToDefault();
            Assert.True(CamerasModule.IsDroneMode);

            // After unsetting the anchor and destroying the camera and the module, no Main camera
            // data can be found.
            CamerasModule.UnsetCameraAnchor(CameraKind.Main);
            Object.DestroyImmediate(camera.gameObject);
            Object.DestroyImmediate(module.gameObject);
            Assert.False(CamerasModule.TryGetCameraData(CameraKind.Main, out _));
        }

        public class Settings
        {
            /// <summary>
            /// The initial value 1 is what the config module returns when no holder is in the
            /// scene.
            /// </summary>
            public int Level = 1;
        }

        public class SettingsHolder : ConfigHolder<Settings>
        {
        }

        [Fact]
        public void ConfigComesFromTheSceneHolderElseFromDefaults()
        {
            Assert.Equal(1, ConfigModule.GetConfig<Settings>().Level);

            // The holder's private _config is set through Set, and the module then prefers it over
            // the defaults.
            Host.Build(() => new GameObject("config").AddComponent<SettingsHolder>().Set("_config", new Settings { Level = 7 }));
            Assert.Equal(7, ConfigModule.GetConfig<Settings>().Level);

            // Removing the holder's object makes the lookup fall back to a default Settings again.
            Object.DestroyImmediate(Object.FindObjectOfType<SettingsHolder>().gameObject);
            Assert.Equal(1, ConfigModule.GetConfig<Settings>().Level);
        }

        [Fact]
        public void ResolutionsKeepTallModesAndChooseTheSavedOne()
        {
            // Four modes are offered; only 800 x 600 is missing from the expected names.
            Screen.resolutions = new[]
            {
                new Resolution { width = 800, height = 600 },
                new Resolution { width = 1280, height = 800 },
                new Resolution { width = 1920, height = 1080 },
                new Resolution { width = 2560, height = 1440 },
            };
            // 1280 x 800 is the saved mode, and it is index 0 in the kept list.
            ResolutionsModule.Init(new Vector2Int(1280, 800));
            Host.Frames(3);

            Assert.Equal(new[] { "1280 x 800", "1920 x 1080", "2560 x 1440" }, ResolutionsModule.ResolutionsNames);
            Assert.Equal(new Vector2Int(1280, 800), ResolutionsModule.Resolution);
            Assert.True(Screen.fullScreen);

            // Index 2 of the kept list is 2560 x 1440, not index 2 of Screen.resolutions.
            ResolutionsModule.SelectResolution(2);
            Assert.Equal(2560, Screen.width);
        }

        [Fact]
        public void DebugShortcutsAndLogsFollowTheDebugLevel()
        {
            var calls = 0;
            // At level Low, the High shortcut (+100) must not run, while the Low one runs exactly
            // once.
            DebugModule.SetDebugLevel(DebugLevel.Low);
            DebugModule.AddShortcutAction(() => calls++, DebugLevel.Low, KeyCode.D, KeyCode.Alpha7);
            DebugModule.AddShortcutAction(() => calls += 100, DebugLevel.High, KeyCode.D, KeyCode.Alpha7);

            // D and 7 are pressed on separate frames and still count as one chord once both are
            // held.
            Input.PressKey(KeyCode.D);
            Host.Frame();
            Input.PressKey(KeyCode.Alpha7);
            Host.Frame();
            Input.ReleaseKey(KeyCode.D);
            Input.ReleaseKey(KeyCode.Alpha7);
            Host.Frame();
            Assert.Equal(1, calls);
        }
    }
}
