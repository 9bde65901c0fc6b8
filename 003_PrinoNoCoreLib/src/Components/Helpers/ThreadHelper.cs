using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace PrinoNo.CoreLib.Components.Helpers
{
    /// <summary>
    /// Runs actions from other threads on the main thread, in the next Update.
    /// </summary>
    public class ThreadHelper : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> Actions = new ConcurrentQueue<Action>();
        private static ThreadHelper _instance;

        public static void CreateInstanceIfNotYet()
        {
            if (_instance != null) return;

            var gObj = new GameObject(nameof(ThreadHelper));
            DontDestroyOnLoad(gObj);
            _instance = gObj.AddComponent<ThreadHelper>();
        }

        /// <summary>
        /// Safe from any thread; queued actions wait until an instance exists.
        /// </summary>
        public static void ExecuteOnMain(Action action)
        {
            if (action != null)
                Actions.Enqueue(action);
        }

        private void Update()
        {
            while (Actions.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
