/*
 * Runs PlayerManager.InitLevel and then loads the scene at build index nSceneIndex asynchronously;
 * the node finishes at once without waiting for either.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Async;

public class LoadSceneAction : NodeCompleteAction
{
    public int nSceneIndex;
    [Zenject.Inject] PlayerManager _pm;
    public override void OnComplete()
    {
        _pm.InitLevel().SelectMany(_ => SceneManager.LoadSceneAsync(nSceneIndex).AsAsyncOperationObservable().AsUnitObservable()).Subscribe();
        FinishActing = true;
    }
}
