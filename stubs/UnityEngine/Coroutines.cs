// Stand-in for Unity's coroutine scheduler and yield instructions: a coroutine runs at once up
// to its first yield, then resumes after Update on the frame its yield allows: null waits one
// frame, WaitForSeconds game time, a CustomYieldInstruction (WaitUntil, WaitWhile,
// WaitForSecondsRealtime) while keepWaiting, a nested IEnumerator until it ends, a Coroutine
// until it finishes, an AsyncOperation until it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> CanResume = () => true;
        internal bool IsDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => _predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntil = -1;

        public WaitForSecondsRealtime(float time) => waitTime = time;

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntil < 0) _waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _waitUntil) return true;
                _waitUntil = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; protected set; }

        public virtual float progress { get; protected set; }

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        /// <summary>The host's part: ends the operation and calls those waiting for it.</summary>
        protected void Complete()
        {
            progress = 1f;
            isDone = true;
            var handlers = _completed;
            _completed = null;
            handlers?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            coroutine.IsDone = true;
            Running.Remove(coroutine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var coroutine in Running.Where(c => c.Owner == (object)owner && c.Routine == routine).ToList())
                Stop(coroutine);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var coroutine in Running.Where(c => ReferenceEquals(c.Owner, owner)).ToList())
                Stop(coroutine);
        }

        /// <summary>Resumes each coroutine whose wait is over; one started meanwhile waits for the next frame.</summary>
        internal static void ResumeAll()
        {
            foreach (var coroutine in Running.ToList())
                if (!coroutine.IsDone && coroutine.CanResume())
                    Step(coroutine);
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.IsDone)
            {
                if (coroutine.Stack.Count == 0)
                {
                    Stop(coroutine);
                    return;
                }

                var top = coroutine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine.Owner);
                    Stop(coroutine);
                    return;
                }

                if (coroutine.IsDone) return;
                if (!moved)
                {
                    coroutine.Stack.Pop();
                    continue;
                }

                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        var until = Time.time + wait.Seconds;
                        coroutine.CanResume = () => Time.time >= until;
                        return;
                    case Coroutine other:
                        coroutine.CanResume = () => other.IsDone;
                        return;
                    case AsyncOperation operation:
                        coroutine.CanResume = () => operation.isDone;
                        return;
                    case IEnumerator nested when top is not CustomYieldInstruction:
                        coroutine.Stack.Push(nested);
                        continue;
                    default:
                        var frame = Time.frameCount;
                        coroutine.CanResume = () => Time.frameCount > frame;
                        return;
                }
            }
        }
    }
}
