// Stand-in for DOTween (DG.Tweening): tweens that move a value from where it is when the tween
// begins to its end value, reaching it once the duration has run on the frame loop. A sequence runs
// its parts in turn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration;
        internal Action begin;
        internal Action<float> apply;
        private bool begun;

        // Sets the value for the time since the tween began; true once it has reached its end.
        internal virtual bool Run(float elapsed)
        {
            if (!begun)
            {
                begun = true;
                begin?.Invoke();
            }
            // Progress here is linear, whereas DOTween eases tweens by default (OutQuad unless
            // another ease is set).
            apply?.Invoke(duration > 0 ? Math.Min(1, elapsed / duration) : 1);
            return elapsed >= duration;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        private readonly List<Tween> parts = new List<Tween>();
        private int current;
        private float partStart;

        public Sequence Append(Tween tween)
        {
            DOTween.running.RemoveAll(r => r.tween == tween);
            parts.Add(tween);
            return this;
        }

        public Sequence AppendInterval(float interval) => Append(new Tween { duration = interval });

        public Sequence Play() => this;

        internal override bool Run(float elapsed)
        {
            while (current < parts.Count && parts[current].Run(elapsed - partStart))
            {
                partStart += parts[current].duration;
                current++;
            }
            return current == parts.Count;
        }
    }

    public static class DOTween
    {
        internal static readonly List<(Tween tween, float start)> running = new List<(Tween, float)>();

        public static Sequence Sequence() => Start(new Sequence());

        internal static T Start<T>(T tween) where T : Tween
        {
            running.Add((tween, Time.time));
            return tween;
        }

        internal static void Update(float now)
        {
            foreach (var entry in running.ToArray())
            {
                bool done;
                try { done = entry.tween.Run(now - entry.start); }
                catch (Exception e) { Debug.LogError(e); done = true; }
                if (done) running.Remove(entry);
            }
        }

        internal static void Clear() => running.Clear();
    }

    public static class ShortcutExtensions
    {
        private static Tweener To<T>(Func<T> getter, Action<T> setter, Func<T, float, T> blend, float duration)
        {
            T from = default;
            return DOTween.Start(new Tweener { duration = duration, begin = () => from = getter(), apply = p => setter(blend(from, p)) });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(() => target.position, v => target.position = v, (from, p) => Vector3.Lerp(from, endValue, p), duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(() => target.localPosition, v => target.localPosition = v, (from, p) => Vector3.Lerp(from, endValue, p), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            To(() => target.rotation, q => target.rotation = q, (from, p) => Quaternion.Lerp(from, Quaternion.Euler(endValue), p), duration);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            To(() => target.color, c => target.color = c, (from, p) => Color.Lerp(from, endValue, p), duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(() => target.alpha, a => target.alpha = a, (from, p) => from + (endValue - from) * p, duration);
    }
}
