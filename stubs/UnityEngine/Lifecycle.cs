// Stand-in for the Unity engine's message dispatch: the MonoBehaviour messages are found by
// reflection (private and inherited ones included), sent in Unity's order, and an exception in
// one is logged without stopping the others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string), MethodInfo> MessageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every MonoBehaviour that was awoken and is not destroyed, in order of Awake.</summary>
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();

        /// <summary>While building a scene or a clone, messages wait until all of its fields are set.</summary>
        private static int _suspended;
        internal static readonly List<GameObject> Created = new List<GameObject>();

        internal static bool IsSuspended => _suspended > 0;

        internal static List<GameObject> Build(Action build)
        {
            if (_suspended++ == 0) Created.Clear();
            try
            {
                build();
            }
            finally
            {
                _suspended--;
            }
            // A nested build returns an empty list. Its objects come back from the outermost build
            // and get Awake and OnEnable only when that build ends. Unity sends these messages
            // inside Instantiate.
            if (_suspended > 0) return new List<GameObject>();
            var created = Created.ToList();
            Created.Clear();
            CatchUp(created);
            return created;
        }

        internal static MethodInfo Find(Type type, string message, int parameters = 0)
        {
            if (MessageCache.TryGetValue((type, message), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(Flags | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == parameters && !m.IsGenericMethod);
            return MessageCache[(type, message)] = found;
        }

        internal static object Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = Find(behaviour.GetType(), message, args.Length);
            if (method == null) return null;
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, behaviour);
                return null;
            }
        }

        internal static bool Has(MonoBehaviour behaviour, string message) => Find(behaviour.GetType(), message) != null;

        /// <summary>Awake on first activation, then OnEnable where the behaviour is enabled.</summary>
        internal static void Activate(MonoBehaviour behaviour)
        {
            if (behaviour.IsDestroyed || !behaviour.gameObject.activeInHierarchy) return;
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                Live.Add(behaviour);
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.EnableCalled && !behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.EnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour behaviour)
        {
            if (!behaviour.EnableCalled) return;
            behaviour.EnableCalled = false;
            Send(behaviour, "OnDisable");
        }

        internal static void CatchUp(IEnumerable<GameObject> objects)
        {
            foreach (var go in objects.ToList())
                foreach (var behaviour in go.Components.OfType<MonoBehaviour>().ToList())
                    Activate(behaviour);
        }

        internal static void HierarchyActivityChanged(GameObject root, bool wasActive)
        {
            if (IsSuspended || wasActive == root.activeInHierarchy) return;
            var objects = root.Descendants(true).ToList();
            if (!wasActive)
            {
                CatchUp(objects);
                return;
            }
            foreach (var go in objects)
                foreach (var behaviour in go.Components.OfType<MonoBehaviour>().ToList())
                    if (!go.activeInHierarchy)
                    {
                        Coroutines.StopAll(behaviour);
                        Deactivate(behaviour);
                    }
        }

        internal static void Destroying(MonoBehaviour behaviour, bool wasActive)
        {
            Coroutines.StopAll(behaviour);
            Deactivate(behaviour);
            if (behaviour.Awoken) Send(behaviour, "OnDestroy");
            Live.Remove(behaviour);
        }

        /// <summary>Start runs once, before the first Update, for behaviours that are active and enabled.</summary>
        internal static void StartPending()
        {
            foreach (var behaviour in Live.ToList())
            {
                if (behaviour.Started || !behaviour.EnableCalled || behaviour.IsDestroyed) continue;
                behaviour.Started = true;
                if (Send(behaviour, "Start") is IEnumerator routine && behaviour.gameObject.activeInHierarchy)
                    behaviour.StartCoroutine(routine);
            }
        }

        /// <summary>Only behaviours running when the pass begins: one enabled during it waits for the next frame.</summary>
        internal static void SendToRunning(string message)
        {
            foreach (var behaviour in Live.Where(b => b.Started && b.EnableCalled && !b.IsDestroyed && Has(b, message)).ToList())
                if (behaviour.EnableCalled && !behaviour.IsDestroyed)
                    Send(behaviour, message);
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (var behaviour in Live.ToList())
                if (!behaviour.IsDestroyed && behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, message, args);
        }
    }
}
