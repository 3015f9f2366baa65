// Stand-in for UniRx's Subscribe(Action) and AddTo(Component) (UniRx not available here).
// AddTo disposes the subscription when the component's GameObject is destroyed.
using System;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class ObservableExtensions
    {
        /// <summary>Calls onNext for each value; an exception in onNext goes to whoever sent the value.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(System.Reactive.Observer.Create(onNext));
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when component.gameObject is destroyed (at once if it already is); returns disposable.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}
