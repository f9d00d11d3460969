// Stand-in for UniRx (Observable: factories and operators), written for this build.
// Standard operators are handed on to System.Reactive; the frame-driven ones run on
// UnityEngine.EngineLoop (Updating event, coroutines, Post).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Disposable = System.Reactive.Disposables.Disposable;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        // Handed on to System.Reactive.

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, IObservable<R> other) => Rx.SelectMany(source, other);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => Rx.Zip(sources);
        public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources) => Rx.Zip(sources);
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);

        // For files that import UniRx but not System. The unused optional parameter makes
        // System.ObservableExtensions' overloads win wherever both are in scope.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext = null, Unit unused = default) =>
            ObservableExtensions.Subscribe(source, onNext ?? (_ => { }));

        // Side effects of the subscription's life.

        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Create<T>(o =>
            {
                onSubscribe();
                return source.Subscribe(o);
            });

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        /// <summary>Calls onCancel when the subscription is disposed before it completed or failed.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) =>
            Rx.Create<T>(o =>
            {
                var ended = false;
                var sub = source.Subscribe(o.OnNext, e => { ended = true; o.OnError(e); }, () => { ended = true; o.OnCompleted(); });
                return Disposable.Create(() =>
                {
                    sub.Dispose();
                    if (!ended)
                    {
                        ended = true;
                        onCancel();
                    }
                });
            });

        /// <summary>One Unit once every source has completed (at once when there are none); the sources are read on subscribe.</summary>
        public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources)
        {
            return Rx.Create<Unit>(o =>
            {
                var all = sources.ToArray();
                var left = all.Length;
                var done = false;
                var subs = new System.Reactive.Disposables.CompositeDisposable();
                if (left == 0)
                {
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                    return subs;
                }
                foreach (var s in all)
                {
                    if (done)
                    {
                        break;
                    }
                    subs.Add(s.Subscribe(_ => { }, e => { done = true; o.OnError(e); }, () =>
                    {
                        if (--left == 0)
                        {
                            done = true;
                            o.OnNext(Unit.Default);
                            o.OnCompleted();
                        }
                    }));
                }
                return subs;
            });
        }

        // Frame-driven sources (EngineLoop.Updating runs once per frame on the loop thread).

        private static IDisposable EachFrame(Action tick)
        {
            EngineLoop.Updating += tick;
            return Disposable.Create(() => EngineLoop.Updating -= tick);
        }

        // Time.time is a float sum of frame times, so allow for rounding when comparing.
        private static bool Elapsed(float since, TimeSpan span) => Time.time - since + 1e-4 >= span.TotalSeconds;

        /// <summary>Emits the frame count every frame.</summary>
        public static IObservable<long> EveryUpdate() => Rx.Create<long>(o => EachFrame(() => o.OnNext(Time.frameCount)));

        /// <summary>Emits 0 and completes once dueTime of scaled frame time has passed.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) =>
            Rx.Create<long>(o =>
            {
                var start = Time.time;
                IDisposable frames = null;
                frames = EachFrame(() =>
                {
                    if (Elapsed(start, dueTime))
                    {
                        frames.Dispose();
                        o.OnNext(0L);
                        o.OnCompleted();
                    }
                });
                return frames;
            });

        /// <summary>Fails with TimeoutException when no value or end comes within dueTime of frame time.</summary>
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Create<T>(o =>
            {
                var last = Time.time;
                var frames = EachFrame(() =>
                {
                    if (Elapsed(last, dueTime))
                    {
                        o.OnError(new TimeoutException());
                    }
                });
                var sub = source.Subscribe(x => { last = Time.time; o.OnNext(x); }, o.OnError, o.OnCompleted);
                return Disposable.Create(() =>
                {
                    frames.Dispose();
                    sub.Dispose();
                });
            });

        /// <summary>Emits the selected value now, then whenever it changes (checked each frame).
        /// Completes when the source is a destroyed Unity object.</summary>
        public static IObservable<P> ObserveEveryValueChanged<S, P>(this S source, Func<S, P> selector) where S : class =>
            Rx.Create<P>(o =>
            {
                var last = selector(source);
                o.OnNext(last);
                return EachFrame(() =>
                {
                    if (source is UnityEngine.Object u && u == null)
                    {
                        o.OnCompleted();
                        return;
                    }
                    var value = selector(source);
                    if (!EqualityComparer<P>.Default.Equals(last, value))
                    {
                        last = value;
                        o.OnNext(value);
                    }
                });
            });

        /// <summary>Emits the operation and completes once it is done (checked each frame).</summary>
        public static IObservable<AsyncOperation> AsAsyncOperationObservable(this AsyncOperation operation) =>
            Rx.Create<AsyncOperation>(o =>
            {
                void Check()
                {
                    if (operation.isDone)
                    {
                        o.OnNext(operation);
                        o.OnCompleted();
                    }
                }
                Check();
                return EachFrame(Check);
            });

        // Coroutines: started on subscribe, stopped on dispose.

        private static IDisposable Run(IEnumerator routine, CancellationTokenSource cancel = null)
        {
            var c = EngineLoop.StartCoroutine(routine);
            return Disposable.Create(() =>
            {
                cancel?.Cancel();
                if (c != null && !c.IsDone)
                {
                    EngineLoop.StopCoroutine(c);
                }
            });
        }

        // Steps the routine; an exception from it goes to the observer as an error.
        private static IEnumerator Guard<T>(IEnumerator routine, IObserver<T> o, Action eachYield = null, Action end = null)
        {
            while (true)
            {
                try
                {
                    if (!routine.MoveNext())
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    o.OnError(e);
                    yield break;
                }
                eachYield?.Invoke();
                yield return routine.Current;
            }
            end?.Invoke();
        }

        /// <summary>The coroutine reports through the observer.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) =>
            Rx.Create<T>(o => Run(Guard(coroutine(o), o)));

        /// <summary>Emits Unit and completes when the coroutine ends (also at each yield when asked).</summary>
        public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine, bool publishEveryYield = false) =>
            Rx.Create<Unit>(o =>
            {
                var cancel = new CancellationTokenSource();
                Action each = publishEveryYield ? () => o.OnNext(Unit.Default) : null;
                return Run(Guard(coroutine(cancel.Token), o, each, () =>
                {
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                }), cancel);
            });

        public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) => FromCoroutine(coroutine);

        /// <summary>Delivers on the loop thread: at once when already there, else at the next frame.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            Rx.Create<T>(o => source.Subscribe(
                x => OnMainThread(() => o.OnNext(x)),
                e => OnMainThread(() => o.OnError(e)),
                () => OnMainThread(o.OnCompleted)));

        internal static void OnMainThread(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == EngineLoop.MainThreadId)
            {
                action();
            }
            else
            {
                EngineLoop.Post(action);
            }
        }

        // AddTo

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
