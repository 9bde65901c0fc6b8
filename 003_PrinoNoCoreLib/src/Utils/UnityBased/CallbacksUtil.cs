using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Data;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    /// <summary>
    /// Pending callbacks of asynchronous requests: they wait in a list until the answer comes, and
    /// each dispatch empties the list first, so a callback may queue the next request.
    /// </summary>
    public static class CallbacksUtil
    {
        public static void DispatchAndClear(this List<Action> actions)
        {
            var toDispatch = actions.ToArray();

            actions.Clear();
            TryCatchUtil.TryInvoke(toDispatch);
        }

        public static void DispatchSuccessAndClear(this List<SuccessFailActions> actions)
        {
            var toDispatch = actions.ToArray();

            actions.Clear();
            foreach (var action in toDispatch)
                TryCatchUtil.TryInvoke(action.OnSuccess);
        }

        public static void DispatchFailAndClear(this List<SuccessFailActions> actions)
        {
            var toDispatch = actions.ToArray();

            actions.Clear();
            foreach (var action in toDispatch)
                TryCatchUtil.TryInvoke(action.OnFail);
        }

        /// <summary>
        /// When the request could not even be sent, no answer will come: its pending callback is
        /// taken out and onFail runs at once.
        /// </summary>
        public static void HandleResult(this bool isSent, List<Action> pending, Action pendingAction, Action onFail)
        {
            if (isSent) return;

            pending.Remove(pendingAction);
            TryCatchUtil.TryInvoke(onFail);
        }

        public static void HandleResult(this bool isSent, List<SuccessFailActions> pending, SuccessFailActions pendingActions, Action onFail)
        {
            if (isSent) return;

            pending.Remove(pendingActions);
            TryCatchUtil.TryInvoke(onFail);
        }
    }
}
