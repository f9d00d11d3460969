// Stand-in for UniRx.Async (UniTask, UniTask<T>, ToUniTask), written for this build.
// A UniTask wraps a Task; awaiting it resumes through the caller's SynchronizationContext,
// which on the loop thread is EngineLoop's.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UniRx.Async
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        public UniTask(Task task)
        {
            _task = task;
        }

        public Task AsTask() => _task ?? Task.CompletedTask;
        public TaskAwaiter GetAwaiter() => AsTask().GetAwaiter();
    }

    /// <summary>Lets `async UniTask` methods be written; hands on to AsyncTaskMethodBuilder.</summary>
    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _inner;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { _inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(_inner.Task);
        public void Start<TStateMachine>(ref TStateMachine machine) where TStateMachine : IAsyncStateMachine => _inner.Start(ref machine);
        public void SetStateMachine(IAsyncStateMachine machine) => _inner.SetStateMachine(machine);
        public void SetResult() => _inner.SetResult();
        public void SetException(Exception exception) => _inner.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine machine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => _inner.AwaitOnCompleted(ref awaiter, ref machine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine machine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => _inner.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
    }

    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;

        public UniTask(Task<T> task)
        {
            _task = task;
        }

        public Task<T> AsTask() => _task ?? Task.FromResult(default(T));
        public TaskAwaiter<T> GetAwaiter() => AsTask().GetAwaiter();
    }

    public static class ObservableAwaitExtensions
    {
        /// <summary>The last value when the source completes; fails when the source fails or
        /// completes empty.</summary>
        public static UniTask<T> ToUniTask<T>(this IObservable<T> source)
        {
            // Unlike UniRx's ToUniTask, this stub takes no cancellation token and has no
            // first-value option, so the task settles only when the source completes or fails.
            var done = new TaskCompletionSource<T>();
            var hasValue = false;
            var last = default(T);
            ObservableExtensions.Subscribe(source, x =>
            {
                hasValue = true;
                last = x;
            }, e => done.TrySetException(e), () =>
            {
                if (hasValue)
                {
                    done.TrySetResult(last);
                }
                else
                {
                    done.TrySetException(new InvalidOperationException("The sequence completed without a value."));
                }
            });
            return new UniTask<T>(done.Task);
        }
    }
}

namespace UniRx.Async.Triggers
{
    // The game only imports this namespace.
    internal static class AsyncTriggerNamespace
    {
    }
}
