/*
 * Base component whose GetObservable runs a coroutine that waits StartDelay seconds and calls the
 * subclass's OnComplete. It then emits a Unit every frame until FinishActing is set, emits once
 * more and completes, so a subclass must set FinishActing to end the stream.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
public abstract class NodeCompleteAction : MonoBehaviour
{
    public float StartDelay;
    protected bool FinishActing;
    private IEnumerator StartAction(IObserver<Unit> observer)
    {
        FinishActing = false;
        yield return new WaitForSeconds(StartDelay);
        OnComplete();
        while (!FinishActing)
        {
            observer.OnNext(Unit.Default);
            yield return null;
        }
        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }

    public IObservable<Unit> GetObservable()
    {
        return Observable.FromCoroutine<Unit>(a => StartAction(a));
    }
    public abstract void OnComplete();
}
