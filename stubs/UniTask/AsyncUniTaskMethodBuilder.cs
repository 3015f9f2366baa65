// Stand-in for UniTask's AsyncUniTaskMethodBuilder (UniTask not available here): lets the compiler build
// `async UniTask` methods. The first await boxes the state machine once and resumes it from the awaited
// thing's completion; no threads or synchronization context are involved.
using System;
using System.Runtime.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskSource source; // created at the first await (or a synchronous exception); shared by all copies

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(source);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => source?.SetResult();

        public void SetException(Exception exception) => (source ??= new UniTaskSource()).SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(Resume(ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(Resume(ref stateMachine));

        Action Resume<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            source ??= new UniTaskSource(); // set before boxing so the box and the caller's copy share it
            if (source.MoveNext == null)
            {
                IAsyncStateMachine boxed = stateMachine;
                source.MoveNext = boxed.MoveNext;
            }
            return source.MoveNext;
        }
    }
}
