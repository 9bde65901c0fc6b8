// Not Unity's API: the host's part, which the Unity player does and a .NET program has to do
// itself. Frame() runs one frame of the player loop; Build() creates objects as a scene load or
// Instantiate does (messages wait until every field is set); MakePrefab() keeps an object out
// of the scene, as a prefab asset is.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The game time that one frame takes; a player at 30 frames a second.</summary>
        public static float FrameDuration { get; set; } = 1f / 30f;

        /// <summary>Set by Application.Quit; the player stops running frames.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>While set, this machine is off the network: web requests to hosts and Addressables loads fail.</summary>
        public static bool Offline { get; set; }

        /// <summary>Each URL that Application.OpenURL was asked to open, for the host to show.</summary>
        public static event Action<string> UrlOpened = _ => { };

        private static readonly List<(Object obj, float time)> ToDestroy = new List<(Object, float)>();

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            Time.Advance(FrameDuration);
            Input.BeginFrame();
            MainThreadContext.Instance.Pump();
            Lifecycle.SendToRunning("FixedUpdate");
            Lifecycle.StartPending();
            Lifecycle.SendToRunning("Update");
            Coroutines.ResumeAll();
            Lifecycle.SendToRunning("LateUpdate");
            // The player loop's rendering: each enabled camera, in depth order, through the current pipeline.
            foreach (var camera in Camera.allCameras.OrderBy(c => c.depth))
                Rendering.Universal.UniversalRenderPipeline.RenderSingleCamera(default, camera);
            DestroyScheduled();
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds; false when it still fails after maxFrames.</summary>
        public static bool FramesUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Creates objects as a scene load does: Awake and OnEnable come after build has set every field.</summary>
        public static List<GameObject> Build(Action build) => Lifecycle.Build(build);

        /// <summary>Makes an object a prefab asset: outside every scene, never sent messages, only a source for Instantiate.</summary>
        public static T MakePrefab<T>(T root) where T : Object
        {
            var go = root as GameObject ?? (root as Component)?.gameObject;
            go.IsAssetRoot = true;
            foreach (var child in go.Descendants(true))
                GameObject.SceneObjects.Remove(child);
            return root;
        }

        public static void SendApplicationFocus(bool hasFocus) => Lifecycle.SendToAll("OnApplicationFocus", hasFocus);

        internal static void OpenUrl(string url) => UrlOpened(url);

        internal static void ScheduleDestroy(Object obj, float time)
        {
            if (time <= Time.time && obj is not GameObject && obj is not Component)
            {
                obj.DestroyNow();
                return;
            }
            ToDestroy.Add((obj, time));
        }

        private static void DestroyScheduled()
        {
            var due = ToDestroy.Where(d => d.time <= Time.time).ToList();
            ToDestroy.RemoveAll(d => d.time <= Time.time);
            foreach (var (obj, _) in due)
                obj.DestroyNow();
        }

        /// <summary>Unity's main-thread synchronization context, pumped once a frame.</summary>
        public sealed class MainThreadContext : SynchronizationContext
        {
            public static readonly MainThreadContext Instance = new MainThreadContext();
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            internal void Pump()
            {
                var count = _queue.Count;
                for (var i = 0; i < count && _queue.TryDequeue(out var item); i++)
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;

        internal static void Advance(float duration)
        {
            frameCount++;
            unscaledDeltaTime = duration;
            unscaledTime += duration;
            realtimeSinceStartup += duration;
            deltaTime = duration * timeScale;
            time += deltaTime;
        }
    }
}
