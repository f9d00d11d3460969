using System;
using System.Reactive.Subjects;
using DG.Tweening;

/// <summary>
/// Bridges DOTween into UniRx.
/// </summary>
public static class TweenObservableExtensions
{
    /// <summary>
    /// Emits the tween and completes when it completes; a subscriber that comes after the end
    /// still gets it. This replaces the tween's own OnComplete callback.
    /// </summary>
    public static IObservable<Tween> OnCompleteAsObservable(this Tween t)
    {
        var completion = new AsyncSubject<Tween>();
        t.OnComplete(() =>
        {
            completion.OnNext(t);
            completion.OnCompleted();
        });
        return completion;
    }
}
