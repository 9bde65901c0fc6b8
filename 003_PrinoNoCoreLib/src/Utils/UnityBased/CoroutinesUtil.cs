/*
 * Helpers for coroutines: delayed and next-frame calls started on a given holder, one cached
 * WaitForSeconds per duration, and a lazily built holder object that survives scene loads.
 * CallAfter and CallAfterFrames wrap the action in a private coroutine and start it on the holder,
 * so the holder's lifetime decides whether the action runs. StopIfNotNull stops such a coroutine
 * and clears the caller's reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class CoroutinesUtil
    {
        /// <summary>
        /// Keyed by the exact float, so the cache gains an entry for each distinct duration ever
        /// asked for.
        /// </summary>
        private static readonly Dictionary<float, WaitForSeconds> WaitsBySeconds = new Dictionary<float, WaitForSeconds>();
        private static MonoBehaviour _defaultHolder;

        /// <summary>
        /// A holder that outlives scene changes, for coroutines whose starter may be destroyed.
        /// </summary>
        public static MonoBehaviour DefaultHolder
        {
            get
            {
                // Unity's null check also holds for a destroyed holder, so a new one is built in
                // that case.
                if (_defaultHolder == null)
                {
                    var gObj = new GameObject(nameof(CoroutinesUtil));
                    UnityEngine.Object.DontDestroyOnLoad(gObj);
                    _defaultHolder = gObj.AddComponent<DefaultHolderBehaviour>();
                }

                return _defaultHolder;
            }
        }

        /// <summary>
        /// One WaitForSeconds per duration is shared, so frequent waits allocate nothing.
        /// </summary>
        public static WaitForSeconds GetWaitForSeconds(float seconds)
        {
            if (!WaitsBySeconds.TryGetValue(seconds, out var wait))
                WaitsBySeconds[seconds] = wait = new WaitForSeconds(seconds);

            return wait;
        }

        /// <summary>
        /// The holder is not used; this overload only allows calling it as an extension.
        /// </summary>
        public static WaitForSeconds GetWaitForSeconds(this MonoBehaviour holder, float seconds)
        {
            return GetWaitForSeconds(seconds);
        }

        /// <summary>
        /// The action runs on the holder, so it is dropped when the holder is deactivated or
        /// destroyed before the delay ends.
        /// </summary>
        public static Coroutine CallAfter(float delay, MonoBehaviour holder, Action action)
        {
            return holder.StartCoroutine(CallAfterCoroutine(delay, action));
        }

        public static Coroutine CallAfter(this MonoBehaviour holder, float delay, Action action)
        {
            return CallAfter(delay, holder, action);
        }

        public static Coroutine CallNextFrame(this MonoBehaviour holder, Action action)
        {
            // The coroutine yields once, so the action runs in the following frame.
            return CallAfterFrames(holder, action, 1);
        }

        public static Coroutine CallAfterFrames(this MonoBehaviour holder, Action action, int frames)
        {
            return holder.StartCoroutine(CallAfterFramesCoroutine(frames, action));
        }

        /// <summary>
        /// The coroutine must be stopped on the holder that started it; the reference is cleared so
        /// a second call does nothing.
        /// </summary>
        public static void StopIfNotNull(ref Coroutine coroutine, MonoBehaviour holder)
        {
            if (coroutine == null) return;

            holder.StopCoroutine(coroutine);
            coroutine = null;
        }

        private static IEnumerator CallAfterCoroutine(float delay, Action action)
        {
            yield return GetWaitForSeconds(delay);

            // A null action is allowed and just ends the coroutine.
            action?.Invoke();
        }

        private static IEnumerator CallAfterFramesCoroutine(int frames, Action action)
        {
            // With zero or fewer frames there is no yield, so the action runs at once inside
            // StartCoroutine.
            for (var i = 0; i < frames; i++)
                yield return null;

            action?.Invoke();
        }

        /// <summary>
        /// Has no members; it only hosts coroutines on the default holder.
        /// </summary>
        private class DefaultHolderBehaviour : MonoBehaviour
        {
        }
    }
}
