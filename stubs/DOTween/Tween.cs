// Stand-in for DOTween's tween objects: a tween moves a value from where it is when it starts
// (after its delay) to an end value over its duration, eased, with loops (Restart, Yoyo,
// Incremental; -1 loops without end), and calls OnStart/OnUpdate/OnStepComplete/OnComplete/OnKill.
// Tweens are advanced each frame by a hidden DontDestroyOnLoad object (see TweenManager) by
// Time.deltaTime (unscaled with SetUpdate(true)). A tween whose target is a destroyed Unity
// object is killed without completing.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental,
    }

    public enum ScrambleMode
    {
        None,
        All,
        Uppercase,
        Lowercase,
        Numerals,
        Custom,
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public string stringId;
        public int intId = -999;
        public object target;
        public TweenCallback onPlay;
        public TweenCallback onPause;
        public TweenCallback onUpdate;
        public TweenCallback onStepComplete;
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal TweenCallback OnStartCallback;
        internal float DurationValue;
        internal float DelayValue;
        internal float ElapsedDelay;
        internal float Elapsed;
        internal int Loops = 1;
        internal LoopType LoopTypeValue = LoopType.Restart;
        internal Ease EaseValue = DOTween.defaultEaseType;
        internal bool IndependentUpdate;
        internal bool AutoKill = DOTween.defaultAutoKill;
        internal bool IsRelative;
        internal bool Active = true;
        internal bool Playing = true;
        internal bool Started;
        internal bool Completed;
        internal int CompletedLoops;

        /// <summary>Reads the start value from the target and works out the change to the end value.</summary>
        internal abstract void Startup();

        /// <summary>Sets the target's value for an eased position (0 start, 1 end) in a loop; increments counts the Incremental loops done.</summary>
        internal abstract void Apply(float eased, int increments);

        internal bool TargetIsGone => target is UnityEngine.Object o && o == null;

        /// <summary>Advances the tween by a frame's time; the manager drops it once it is no longer active.</summary>
        internal void Advance(float deltaTime)
        {
            if (!Active || !Playing || Completed) return;
            if (TargetIsGone)
            {
                Kill(false);
                return;
            }
            deltaTime *= timeScale;
            if (ElapsedDelay < DelayValue)
            {
                ElapsedDelay += deltaTime;
                if (ElapsedDelay < DelayValue) return;
                deltaTime = ElapsedDelay - DelayValue;
                ElapsedDelay = DelayValue;
            }
            if (!EnsureStarted()) return;
            Goto(Elapsed + deltaTime);
        }

        private bool EnsureStarted()
        {
            if (Started) return true;
            Started = true;
            if (!Guard(Startup)) return false;
            Invoke(OnStartCallback);
            return Active;
        }

        /// <summary>Puts the tween at a time since its start (delay excluded) and raises the callbacks that time reaches.</summary>
        internal void Goto(float elapsed)
        {
            Elapsed = Math.Max(0f, elapsed);
            bool finished;
            int loopIndex;
            float position;
            if (DurationValue <= 0f)
            {
                finished = true;
                loopIndex = Loops > 0 ? Loops - 1 : 0;
                position = 1f;
            }
            else
            {
                var done = (int)Math.Floor(Elapsed / DurationValue);
                finished = Loops >= 0 && done >= Loops;
                loopIndex = finished ? Math.Max(0, Loops - 1) : done;
                position = finished ? 1f : (Elapsed - done * DurationValue) / DurationValue;
            }
            if (LoopTypeValue == LoopType.Yoyo && loopIndex % 2 == 1) position = 1f - position;
            var increments = LoopTypeValue == LoopType.Incremental ? loopIndex : 0;
            if (!Guard(() => Apply(EaseFunctions.Evaluate(EaseValue, position), increments))) return;
            Invoke(onUpdate);

            var loopsDone = finished ? Math.Max(1, Loops) : loopIndex;
            while (Active && CompletedLoops < loopsDone)
            {
                CompletedLoops++;
                Invoke(onStepComplete);
            }
            if (finished && Active && !Completed)
            {
                Completed = true;
                Invoke(onComplete);
                if (AutoKill) Kill(false);
            }
        }

        /// <summary>Runs a step that touches the target; if it throws (e.g. the target was destroyed), the tween is killed.</summary>
        private bool Guard(Action step)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning($"DOTween: a tween was killed because its target threw: {e.Message}");
                Kill(false);
                return false;
            }
        }

        private static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>Sends the tween to its end and calls OnComplete; tweens with endless loops cannot complete.</summary>
        internal void CompleteNow()
        {
            if (!Active || Completed || Loops < 0) return;
            if (!EnsureStarted()) return;
            ElapsedDelay = DelayValue;
            Goto(DurationValue * Math.Max(1, Loops));
        }

        internal void Kill(bool complete)
        {
            if (!Active) return;
            if (complete) CompleteNow();
            if (!Active) return;
            Active = false;
            Playing = false;
            Invoke(onKill);
        }
    }

    public abstract class Tweener : Tween
    {
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value of type T1, kept as T2 (start, end and change), with its plug-in options.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue;
        public T2 endValue;
        public T2 changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        /// <summary>Reads the current value as the start value (T1 to T2).</summary>
        internal Func<T1, T2> ToStartValue;

        /// <summary>The change from start to end (or end itself for a relative tween).</summary>
        internal Func<T2, T2, T2> Difference;

        /// <summary>The value at an eased position: (tween, eased, increments) → value.</summary>
        internal Func<TweenerCore<T1, T2, TPlugOptions>, float, int, T1> Evaluate;

        internal override void Startup()
        {
            startValue = ToStartValue(getter());
            if (IsRelative && Difference != null)
            {
                changeValue = endValue;
                return;
            }
            changeValue = Difference != null ? Difference(startValue, endValue) : endValue;
        }

        internal override void Apply(float eased, int increments) => setter(Evaluate(this, eased, increments));

        /// <summary>Changes the end value; with snapStartValue the start is read again from the target.</summary>
        public TweenerCore<T1, T2, TPlugOptions> ChangeEndValue(T2 newEndValue, bool snapStartValue = false)
        {
            endValue = newEndValue;
            if (Started)
            {
                if (snapStartValue) startValue = ToStartValue(getter());
                changeValue = Difference != null ? Difference(startValue, endValue) : endValue;
            }
            return this;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
        void Reset();
    }

    public struct FloatOptions : IPlugOptions
    {
        public bool snapping;

        public void Reset() => snapping = false;
    }

    public struct VectorOptions : IPlugOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;

        public void Reset()
        {
            axisConstraint = AxisConstraint.None;
            snapping = false;
        }
    }

    public struct StringOptions : IPlugOptions
    {
        public bool richTextEnabled;
        public ScrambleMode scrambleMode;
        public char[] scrambledChars;

        public void Reset()
        {
            richTextEnabled = false;
            scrambleMode = ScrambleMode.None;
            scrambledChars = null;
        }
    }
}

namespace DG.Tweening
{
    [Flags]
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8,
        W = 16,
    }
}
