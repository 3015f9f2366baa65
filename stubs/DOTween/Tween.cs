// Stand-in for DOTween's core (DG.Tweening; the asset is not available here): Tween, Tweener, Sequence,
// DOTween.To/Sequence, Ease, RotateMode, the SetEase/SetRelative/SetDelay/OnComplete settings and Kill.
// Tweens play on the game clock: each one ticks through FrameLoop.AddTick by Time.deltaTime, reads its
// start value when it starts playing, moves over its duration with its ease, ends exactly at the
// target and then runs OnComplete. A tween put into a Sequence is driven by that Sequence only.
// A tween whose target object was destroyed stops quietly (no OnComplete).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public enum RotateMode { Fast, WorldAxisAdd }

    public abstract class Tween
    {
        internal const double Eps = 1e-5;
        internal float delay;
        internal Ease ease;
        internal bool relative, nested, started, done;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        double elapsed;

        internal Tween(Ease defaultEase) { ease = defaultEase; FrameLoop.AddTick(Tick); }

        // The span from its start to its end, without the delay.
        internal abstract float Duration { get; }
        internal abstract void Begin();                 // reads start values
        internal abstract bool Apply(double t);        // places the tween at time t; false = stop quietly

        bool Tick()
        {
            if (nested || done) return false;
            elapsed += Time.deltaTime;
            if (elapsed + Eps < delay) return true;
            return Advance(elapsed - delay) && !done;
        }

        // Moves to time t (from its start, delay excluded); starts it first if needed, completes it at the end.
        internal bool Advance(double t)
        {
            if (target is not null && target == null) { done = true; return false; }
            if (!started) { started = true; Begin(); }
            bool end = t + Eps >= Duration;
            if (!Apply(end ? Duration : t)) { done = true; return false; }
            if (end) { done = true; onComplete?.Invoke(); }
            return true;
        }

        internal static float Eased(Ease e, float p) => e == Ease.OutQuad ? p * (2 - p) : p;
    }

    // A single value moving from a start to an end. `begin(relative)` reads the start value and returns
    // the setter of the eased progress p (0..1; 1 sets the end value exactly).
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<bool, Action<float>> begin;
        Action<float> set;

        internal Tweener(UnityEngine.Object target, float duration, Func<bool, Action<float>> begin) : base(Ease.OutQuad)
        {
            this.target = target; this.duration = Math.Max(0, duration); this.begin = begin;
        }

        internal override float Duration => duration;
        internal override void Begin() => set = begin(relative);
        internal override bool Apply(double t)
        {
            set(t >= duration ? 1f : Eased(ease, (float)(t / duration)));
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();
        float end, lastStart;

        internal Sequence() : base(Ease.Linear) { }

        // Placed after the current end.
        public Sequence Append(Tween t) => Insert(t, end, true);
        // Placed at the start of the last appended item.
        public Sequence Join(Tween t) => Insert(t, lastStart, true);
        // Runs at the current end.
        public Sequence AppendCallback(TweenCallback callback) => Insert(new Callback(callback), end, false);

        Sequence Insert(Tween t, float at, bool mark)
        {
            t.nested = true;
            items.Add((t, at));
            if (mark) lastStart = at;
            end = Math.Max(end, at + t.delay + t.Duration);
            return this;
        }

        internal override float Duration => end;
        internal override void Begin() { }
        internal override bool Apply(double t)
        {
            if (ease != Ease.Linear && end > 0 && t < end) t = end * Eased(ease, (float)(t / end));
            foreach (var (tween, at) in items)
            {
                double local = t - at - tween.delay;
                if (tween.done || local + Eps < 0) continue;
                if (!tween.Advance(Math.Max(0, local))) return false;
            }
            return true;
        }

        sealed class Callback : Tween
        {
            internal Callback(TweenCallback cb) : base(Ease.Linear) { nested = true; onComplete = cb; }
            internal override float Duration => 0;
            internal override void Begin() { }
            internal override bool Apply(double t) => true;
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new Tweener(null, duration, rel =>
            {
                float a = getter(), b = rel ? a + endValue : endValue;
                return p => setter(p >= 1 ? b : a + (b - a) * p);
            });

        public static Sequence Sequence() => new Sequence();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        // End value = start + given; as in DOTween, it has no effect on a Sequence.
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0, delay); return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        // Stops the tween where it is, without its OnComplete.
        public static void Kill(this Tween t) => t.done = true;
    }
}
