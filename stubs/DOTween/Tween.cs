// Stand-in for DOTween's tween objects: a tween moves a value from where it is when it starts to
// an end value over its duration, eased, with loops (Restart, Yoyo, Incremental; -1 loops without
// end), and calls OnComplete. Tweens are advanced each frame by a hidden DontDestroyOnLoad object
// (see TweenManager) by Time.deltaTime. A tween whose target is a destroyed Unity object is
// killed without completing.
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
        public TweenCallback onComplete;

        internal float DurationValue;
        internal float Elapsed;
        internal int Loops = 1;
        internal LoopType LoopTypeValue = LoopType.Restart;
        internal Ease EaseValue = DOTween.defaultEaseType;
        internal bool AutoKill = DOTween.defaultAutoKill;
        internal bool Active = true;
        internal bool Playing = true;
        internal bool Started;
        internal bool Completed;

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
            if (!EnsureStarted()) return;
            Goto(Elapsed + deltaTime * timeScale);
        }

        private bool EnsureStarted()
        {
            if (Started) return true;
            Started = true;
            if (!Guard(Startup)) return false;
            return Active;
        }

        /// <summary>Puts the tween at a time since its start and calls OnComplete when that time ends it.</summary>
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
            Goto(DurationValue * Math.Max(1, Loops));
        }

        internal void Kill(bool complete)
        {
            if (!Active) return;
            if (complete) CompleteNow();
            if (!Active) return;
            Active = false;
            Playing = false;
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

        /// <summary>The change from start to end.</summary>
        internal Func<T2, T2, T2> Difference;

        /// <summary>The value at an eased position: (tween, eased, increments) → value.</summary>
        internal Func<TweenerCore<T1, T2, TPlugOptions>, float, int, T1> Evaluate;

        internal override void Startup()
        {
            startValue = ToStartValue(getter());
            changeValue = Difference != null ? Difference(startValue, endValue) : endValue;
        }

        internal override void Apply(float eased, int increments) => setter(Evaluate(this, eased, increments));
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
