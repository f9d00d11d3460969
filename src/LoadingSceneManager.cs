/*
 * On start, either plays the attached animation and clears and saves the start-movie flag so it
 * plays only once, or waits for the player manager's InitLevel observable and then loads build
 * scene 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using UniRx;
using UniRx.Async;

public class LoadingSceneManager : MonoBehaviour
{
    [Inject]
    PlayerManager _pm;

    // Use this for initialization
    private void Start()
    {
       
        if(_pm.gameData.bPlayStartMovie)
        {
            GetComponent<Animation>().Play();
            _pm.gameData.bPlayStartMovie = false;
            _pm.gameData.SaveData();
        }
        else
            LoadGameScene();
    }

    void LoadGameScene()
    {
        _pm.InitLevel().SelectMany(_ => SceneManager.LoadSceneAsync(2).AsAsyncOperationObservable().AsUnitObservable()).Subscribe();
    }
}
