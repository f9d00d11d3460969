/*
 * Start screen that loads build scene 1 in the background and holds it until the player continues.
 * Start runs the loading coroutine as the "StartGame" command. When loading is done it hides the
 * progress text and shows the home page, then waits for Continue to set bContinue, which lets the
 * loaded scene activate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class StartSceneManager : MonoBehaviour
{

    [Inject]
    private PlayerManager _pm;
    [Inject]
    private CommandHandler _ch;

    // 加载进度
    public Text InfoText;
    public GameObject goHomePage;
    public Animator homePageAnim;
    public bool bContinue;
    // 异步加载参数
    private AsyncOperation Progress;

    public void Start()
    {
        Application.targetFrameRate = 60;
        goHomePage = transform.Find("HomePage").gameObject;
        homePageAnim = goHomePage.GetComponent<Animator>();
        bContinue = false;
        _ch.ExecuteCommand(Observable.FromMicroCoroutine<float>(f => LoadStartScene(f))
            .DoOnCompleted(() =>
            {
                InfoText.gameObject.SetActive(false);
                goHomePage.SetActive(true);
                // The scene is released on the first frame after Continue has been called, and
                // Take(1) does it only once.
                this.UpdateAsObservable().Where(_ => bContinue).Take(1).Subscribe(_ =>
                    {
                        Progress.allowSceneActivation = true;
                    }).AddTo(this);
            }).AsUnitObservable(),
            CommandHandler.ExecuteType.WaitForAllActionDone, "StartGame");
    }

    // 异步读取场景
    private IEnumerator LoadStartScene(IObserver<float> observer)
    {
        // With allowSceneActivation false, Unity stops progress at 0.9 until activation is
        // allowed, so 0.9 marks loaded-and-waiting and waiting for 1 would never end.
        Progress = SceneManager.LoadSceneAsync(1);
        Progress.allowSceneActivation = false;
        while (Progress.progress < 0.9f)
        {
            observer.OnNext(Progress.progress);
            yield return null;
        }
        observer.OnNext(Progress.progress);
        observer.OnCompleted();
    }

    public void Continue()
    {
        bContinue = true;
    }

    public void PlayAnim(string strAnim)
    {
        homePageAnim.SetTrigger(strAnim);
    }
}
