// Stand-in for UniRx's Subject<T> (UniRx not available here): pushes OnNext/OnError/OnCompleted to its
// subscribers. System.Reactive's Subject<T> does the work; a subscriber's exception reaches the sender.
using System;

namespace UniRx
{
    public sealed class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }
}
