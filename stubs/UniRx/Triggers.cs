// Stand-in for UniRx.Triggers (UniRx not available here): the game only imports the namespace;
// OnDestroyAsObservable hooks GameObject.Destroyed and is what AddTo is built on.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>Emits once and completes when component.gameObject is destroyed.</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this Component component) => new FuncObservable<Unit>(o =>
        {
            if (component == null) { o.OnNext(Unit.Default); o.OnCompleted(); return System.Reactive.Disposables.Disposable.Empty; }
            GameObject go = component.gameObject;
            Action raised = null;
            raised = () => { go.Destroyed -= raised; o.OnNext(Unit.Default); o.OnCompleted(); };
            go.Destroyed += raised;
            return System.Reactive.Disposables.Disposable.Create(() => go.Destroyed -= raised);
        });
    }
}
