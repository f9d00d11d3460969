/*
 * Runs a black-screen transition through GameSceneManager, passing the two controllers'
 * observables and FadeTime, and finishes when the returned observable emits.
 */
using System;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

[Node(NodeAttribute.NodeType.Action, "08-其他常用/黑屏")]
public class BlackScreenAction : NodeCompleteAction
{
    public NodeController ActionInBlackScreen;
    public NodeController ActionAfterFinish;
    public float FadeTime;

    [Zenject.Inject] GameSceneManager _gsm;
    public override void OnComplete()
    {
        // An unset controller is replaced by Observable.ReturnUnit, which emits one Unit and
        // completes, so that phase has nothing to wait for.
        _gsm.ShowBlackScreen(ActionInBlackScreen ? ActionInBlackScreen.GetObservable() : Observable.ReturnUnit(),
            ActionAfterFinish ? ActionAfterFinish.GetObservable() : Observable.ReturnUnit(), FadeTime).Subscribe(_ =>
        {
            FinishActing = true;
        });
    }
}
