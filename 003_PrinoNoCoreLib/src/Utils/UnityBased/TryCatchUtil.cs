/*
 * Guarded calls for actions with none, one or two arguments and for a sequence of actions; the
 * event bus and callback lists use them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    /// <summary>
    /// Runs callbacks so that one that throws is logged and does not stop its caller.
    /// </summary>
    public static class TryCatchUtil
    {
        public static void TryInvoke(Action action)
        {
            try
            {
                // A null action is skipped without error.
                action?.Invoke();
            }
            catch (Exception e)
            {
                // The exception goes to the Unity console with its stack trace, then the method
                // returns normally.
                Debug.LogException(e);
            }
        }

        public static void TryInvoke<T>(Action<T> action, T arg)
        {
            try
            {
                action?.Invoke(arg);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void TryInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            try
            {
                action?.Invoke(arg1, arg2);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void TryInvoke(IEnumerable<Action> actions)
        {
            // Each action is guarded on its own, so one that throws does not stop the ones after
            // it.
            foreach (var action in actions)
                TryInvoke(action);
        }
    }
}
