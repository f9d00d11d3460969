using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Bridges DOTween into UniRx.
/// </summary>
public static class TweenObservableExtensions
{
    /// <summary>
    /// Emits the tween and completes when it completes. Hooked at once, so a subscriber that comes
    /// after the end still gets it; this replaces the tween's own OnComplete callback.
    /// </summary>
    public static IObservable<Tween> OnCompleteAsObservable(this Tween t)
    {
        var completion = new Completion(t);
        t.OnComplete(completion.Fire);
        return completion;
    }

    private class Completion : IObservable<Tween>
    {
        private readonly Tween _tween;
        private readonly List<IObserver<Tween>> _observers = new List<IObserver<Tween>>();
        private bool _done;

        public Completion(Tween tween)
        {
            _tween = tween;
        }

        public void Fire()
        {
            _done = true;
            var observers = _observers.ToArray();
            _observers.Clear();
            foreach (var o in observers) Notify(o);
        }

        private void Notify(IObserver<Tween> o)
        {
            o.OnNext(_tween);
            o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<Tween> observer)
        {
            if (_done)
            {
                Notify(observer);
            }
            else
            {
                _observers.Add(observer);
            }
            return new Unsubscriber(() => _observers.Remove(observer));
        }
    }

    private class Unsubscriber : IDisposable
    {
        private Action _dispose;

        public Unsubscriber(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            _dispose?.Invoke();
            _dispose = null;
        }
    }
}
