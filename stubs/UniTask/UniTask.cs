// Stand-in for Cysharp's UniTask (UniTask not available here): an awaitable for `async UniTask` methods,
// Forget, WaitUntil (checked once a frame) and Delay (game time), all driven by FrameLoop.AddTick on the
// one main thread. Continuations run inside the tick that completes the wait.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Where in the frame a wait is checked; every wait here runs in the tick stage.</summary>
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly UniTaskSource source; // null: already completed

        internal UniTask(UniTaskSource source) { this.source = source; }

        public Awaiter GetAwaiter() => new Awaiter(source);

        /// <summary>Runs on without being awaited; an exception is logged and added to FrameLoop.Errors.</summary>
        public void Forget()
        {
            if (source == null) return;
            var s = source;
            s.OnCompleted(() =>
            {
                if (s.Error == null || s.Error.SourceException is OperationCanceledException) return;
                Debug.LogException(s.Error.SourceException);
                FrameLoop.Errors.Add(s.Error.SourceException);
            });
        }

        /// <summary>Completes on the first frame (from the next one on) where predicate is true.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) =>
            OnFrames(cancellationToken, predicate);

        /// <summary>Completes once millisecondsDelay of game time has passed.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            double t = 0, due = millisecondsDelay / 1000.0 - 1e-5;
            return OnFrames(cancellationToken, () => (t += Time.deltaTime) >= due);
        }

        static UniTask OnFrames(CancellationToken ct, Func<bool> done)
        {
            var s = new UniTaskSource();
            FrameLoop.AddTick(() =>
            {
                try
                {
                    ct.ThrowIfCancellationRequested();
                    if (!done()) return true;
                }
                catch (Exception e) { s.SetException(e); return false; }
                s.SetResult();
                return false;
            });
            return new UniTask(s);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskSource source;
            internal Awaiter(UniTaskSource source) { this.source = source; }
            public bool IsCompleted => source == null || source.IsCompleted;
            public void GetResult() => source?.Error?.Throw();
            public void OnCompleted(Action continuation) => source.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => source.OnCompleted(continuation);
        }
    }

    /// <summary>The shared completion state behind a pending UniTask.</summary>
    internal sealed class UniTaskSource
    {
        Action continuations;
        public bool IsCompleted { get; private set; }
        public ExceptionDispatchInfo Error { get; private set; }
        internal Action MoveNext; // the boxed state machine of the async method that owns this source

        public void SetResult() => Complete(null);
        public void SetException(Exception e) => Complete(ExceptionDispatchInfo.Capture(e));

        void Complete(ExceptionDispatchInfo error)
        {
            if (IsCompleted) return;
            IsCompleted = true; Error = error;
            var c = continuations; continuations = null;
            c?.Invoke();
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else continuations += continuation;
        }
    }
}
