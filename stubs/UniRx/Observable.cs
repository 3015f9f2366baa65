// Stand-in for UniRx's Observable (UniRx not available here): Timer, Interval, TimerFrame and EveryUpdate
// counted on the game clock through FrameLoop.AddTick (first tick on the next frame), plus Where.
// Disposing a subscription removes its tick.
using System;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        const double Eps = 1e-5; // slack for float sums of Time.deltaTime

        /// <summary>Emits 0 and completes once dueTime of game time has passed (due &lt;= 0: next frame).</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => OnFrames(o =>
        {
            double t = 0; bool done = false;
            return () =>
            {
                if (done) return false;
                t += Time.deltaTime;
                if (t < dueTime.TotalSeconds - Eps) return true;
                done = true; o.OnNext(0); o.OnCompleted(); return false;
            };
        });

        /// <summary>Emits 0, 1, 2... every period of game time, at most once a frame; the remainder carries over.</summary>
        public static IObservable<long> Interval(TimeSpan period) => OnFrames(o =>
        {
            double t = 0; long n = 0;
            return () =>
            {
                t += Time.deltaTime;
                if (t < period.TotalSeconds - Eps) return true;
                t = Math.Max(0, t - period.TotalSeconds);
                o.OnNext(n++); return true;
            };
        });

        /// <summary>Emits 0 and completes after the given number of frames (at least one).</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) => OnFrames(o =>
        {
            int n = 0; bool done = false;
            return () =>
            {
                if (done) return false;
                if (++n < dueTimeFrameCount) return true;
                done = true; o.OnNext(0); o.OnCompleted(); return false;
            };
        });

        /// <summary>Emits Time.frameCount once every frame.</summary>
        public static IObservable<long> EveryUpdate() => OnFrames(o => () => { o.OnNext(Time.frameCount); return true; });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            new FuncObservable<T>(o => source.Subscribe(System.Reactive.Observer.Create<T>(
                v => { if (predicate(v)) o.OnNext(v); }, o.OnError, o.OnCompleted)));

        // Each subscription gets its own frame body (returns false when finished) run as a tick.
        static IObservable<long> OnFrames(Func<IObserver<long>, Func<bool>> makeBody) => new FuncObservable<long>(o =>
        {
            var subscription = new System.Reactive.Disposables.BooleanDisposable();
            var body = makeBody(o);
            FrameLoop.AddTick(() => !subscription.IsDisposed && body() && !subscription.IsDisposed);
            return subscription;
        });
    }

    /// <summary>An observable made from its subscribe function (no safeguards: errors reach the sender).</summary>
    internal sealed class FuncObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public FuncObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }
}
