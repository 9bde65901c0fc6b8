// Stand-in for UnityEngine.Events: UnityEvent and its generic forms keep a real list of runtime
// listeners; Invoke calls the listeners present when it starts, so one removed or added during
// the call does not break the loop. Runtime listeners are not serialized, so Instantiate does not
// copy them (as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        private List<Delegate> Listeners => _listeners ??= new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            // Unity removes every registration of the same method on the same target.
            Listeners.RemoveAll(d => d.Equals(call));
        }

        /// <summary>A copy of the listeners, taken when Invoke starts.</summary>
        protected Delegate[] Snapshot() => Listeners.ToArray();

        /// <summary>Removes the runtime listeners (those added by AddListener).</summary>
        public void RemoveAllListeners() => Listeners.Clear();

        public override string ToString() => $"{base.ToString()} {GetType().FullName}";
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (var call in Snapshot()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Snapshot()) ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Snapshot()) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var call in Snapshot()) ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
        }
    }
}
