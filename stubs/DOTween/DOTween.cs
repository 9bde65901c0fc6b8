// Stand-in for DOTween's static API and its setting/shortcut extensions: To creates tweens,
// Kill finds them by target or id, and the extension methods set ease, loops, target and
// OnComplete, or make tweens of Unity values (DOLocalMove, DOFade, DOText). The running tweens are
// advanced by TweenManager, created on the first tween.
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType { get; set; } = Ease.OutQuad;
        public static LoopType defaultLoopType { get; set; } = LoopType.Restart;
        public static bool defaultAutoKill { get; set; } = true;
        public static float timeScale { get; set; } = 1f;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            TweenManager.Add(new TweenerCore<float, float, FloatOptions>
            {
                getter = getter,
                setter = setter,
                endValue = endValue,
                DurationValue = duration,
                ToStartValue = v => v,
                Difference = (s, e) => e - s,
                Evaluate = (t, eased, inc) =>
                {
                    var v = t.startValue + t.changeValue * (inc + eased);
                    return t.plugOptions.snapping ? (float)Math.Round(v) : v;
                },
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>
            {
                getter = getter,
                setter = setter,
                endValue = endValue,
                DurationValue = duration,
                ToStartValue = v => v,
                Difference = (s, e) => e - s,
                Evaluate = (t, eased, inc) =>
                {
                    var v = t.startValue + t.changeValue * (inc + eased);
                    if (t.plugOptions.snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
                    return v;
                },
            });

        /// <summary>Kills the tweens whose target or id is the given object; with complete, they are first sent to their end. Returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            var count = 0;
            foreach (var tween in TweenManager.Running())
                if (TweenManager.Matches(tween, targetOrId))
                {
                    tween.Kill(complete);
                    count++;
                }
            return count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.Active) t.EaseValue = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, DOTween.defaultLoopType);

        /// <summary>How many times the tween plays (-1: without end) and how each loop begins.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.Active || t.Started) return t;
            t.Loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.LoopTypeValue = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.Active) t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.Active) t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        public static void Complete(this Tween t) => t?.CompleteNow();

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.Active && t.Playing)
            {
                t.Playing = false;
                t.onPause?.Invoke();
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.Active && !t.Playing && !t.Completed)
            {
                t.Playing = true;
                t.onPlay?.Invoke();
            }
            return t;
        }

        public static bool IsPlaying(this Tween t) => t != null && t.Active && t.Playing;
    }

    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target or id is this component.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration);
            t.plugOptions.snapping = snapping;
            return t.SetTarget(target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);

        /// <summary>Writes the end text into the Text over the duration, character by character, replacing
        /// the text it had. With richTextEnabled, tags are written whole; with a scramble mode the
        /// characters not yet written show as random ones (from scrambleChars for Custom).</summary>
        public static TweenerCore<string, string, StringOptions> DOText(this Text target, string endValue, float duration,
            bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            var tween = new TweenerCore<string, string, StringOptions>
            {
                getter = () => target.text,
                setter = x => target.text = x,
                endValue = endValue ?? string.Empty,
                DurationValue = duration,
                ToStartValue = v => v ?? string.Empty,
                Evaluate = (t, eased, inc) => StringTween.Evaluate(t.startValue, t.endValue, eased, t.plugOptions),
            };
            tween.plugOptions.richTextEnabled = richTextEnabled;
            tween.plugOptions.scrambleMode = scrambleMode;
            tween.plugOptions.scrambledChars = string.IsNullOrEmpty(scrambleChars) ? null : scrambleChars.ToCharArray();
            return TweenManager.Add(tween).SetTarget(target);
        }
    }

    internal static class StringTween
    {
        private const string Upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Lower = "abcdefghijklmnopqrstuvwxyz";
        private const string Digits = "0123456789";
        private static readonly System.Random Rng = new System.Random();

        internal static string Evaluate(string start, string end, float eased, StringOptions options)
        {
            var endVisible = VisibleLength(end, options.richTextEnabled);
            var shown = Mathf.Clamp((int)Math.Round(endVisible * eased), 0, endVisible);
            var sb = new StringBuilder();
            AppendVisible(sb, end, shown, options.richTextEnabled);
            if (shown >= endVisible) return sb.ToString();

            if (options.scrambleMode != ScrambleMode.None)
            {
                var pool = ScramblePool(options);
                for (var i = shown; i < endVisible; i++) sb.Append(pool[Rng.Next(pool.Length)]);
                return sb.ToString();
            }

            // The start text's tail after the written part shrinks with the progress, so the end text alone remains at the end.
            var startVisible = VisibleLength(start, options.richTextEnabled);
            var tailEnd = Math.Min(startVisible, (int)Math.Round(startVisible * (1f - eased)) + shown);
            if (tailEnd > shown) AppendRange(sb, start, shown, tailEnd, options.richTextEnabled);
            return sb.ToString();
        }

        private static string ScramblePool(StringOptions options) => options.scrambleMode switch
        {
            ScrambleMode.Uppercase => Upper,
            ScrambleMode.Lowercase => Lower,
            ScrambleMode.Numerals => Digits,
            ScrambleMode.Custom when options.scrambledChars != null && options.scrambledChars.Length > 0 => new string(options.scrambledChars),
            _ => Upper + Lower + Digits,
        };

        private static int VisibleLength(string s, bool rich)
        {
            if (!rich) return s.Length;
            var count = 0;
            for (var i = 0; i < s.Length;)
            {
                var tag = RichText.TagLength(s, i);
                if (tag > 0) i += tag;
                else
                {
                    count++;
                    i++;
                }
            }
            return count;
        }

        /// <summary>The first count visible characters; with rich text, every tag is kept whole (so later closing tags stay).</summary>
        private static void AppendVisible(StringBuilder sb, string s, int count, bool rich) => AppendRange(sb, s, 0, count, rich);

        private static void AppendRange(StringBuilder sb, string s, int from, int to, bool rich)
        {
            if (!rich)
            {
                sb.Append(s, from, to - from);
                return;
            }
            var visible = 0;
            for (var i = 0; i < s.Length;)
            {
                var tag = RichText.TagLength(s, i);
                if (tag > 0)
                {
                    sb.Append(s, i, tag);
                    i += tag;
                    continue;
                }
                if (visible >= from && visible < to) sb.Append(s[i]);
                visible++;
                i++;
            }
        }
    }

    /// <summary>The running tweens, advanced once a frame by a hidden object made on the first tween.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenDriver _driver;

        internal static T Add<T>(T tween) where T : Tween
        {
            Tweens.Add(tween);
            EnsureDriver();
            return tween;
        }

        internal static List<Tween> Running()
        {
            Tweens.RemoveAll(t => !t.Active);
            return new List<Tween>(Tweens);
        }

        internal static bool Matches(Tween tween, object targetOrId)
        {
            bool Same(object a) => a is UnityEngine.Object || targetOrId is UnityEngine.Object ? ReferenceEquals(a, targetOrId) : Equals(a, targetOrId);
            return tween.Active && (Same(tween.target) || (tween.id != null && Same(tween.id)) ||
                                    (targetOrId is string s && tween.stringId == s) || (targetOrId is int i && tween.intId == i));
        }

        private static void EnsureDriver()
        {
            if (_driver != null) return;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _driver = go.AddComponent<TweenDriver>();
        }

        internal static void Update()
        {
            foreach (var tween in Running())
                tween.Advance(Time.deltaTime * DOTween.timeScale);
            Tweens.RemoveAll(t => !t.Active);
        }

        internal sealed class TweenDriver : MonoBehaviour
        {
            private void Update() => TweenManager.Update();
        }
    }
}
