/*
 * Drives level flow for the game: it shows a loading panel, instantiates a level prefab under the
 * scene root through the Zenject container, and records progress when a level ends. Level indexes
 * are zero-based, while scene names are one-based numbers that LevelWin parses. Pass and unlock
 * progress lives in the player manager's game data, is saved on each change and is announced as
 * strings on the UniRx message broker. UI panels are found by name or by child order under UIRoot,
 * so reordering those children changes which panel each call shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Zenject;
using Unity.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

//根据规则加载场景
public class GameSceneManager : MonoBehaviour
{
    public static GameSceneManager Instance = new GameSceneManager();
    [SerializeField]
    private GameObject SceneRoot;

    [SerializeField]
    private GameObject FeatureRoot;

    [SerializeField]
    private GameObject UIRoot;

    [SerializeField]
    private GameObject GameOverRoot;
    
    [SerializeField]
    private GameObject CtrlRoot;
    
    [SerializeField]
    private GameObject LockInfoPanel;
    
    [SerializeField]
    private GameObject LoadingPanel;
    
    [SerializeField]
    private GameObject EvaluatePanel;
    
    [SerializeField]
    private GameObject CantingPanel;
    
    [SerializeField]
    private GameObject HuanggongPanel;
    
    [SerializeField]
    private GameObject SelectLevelRoot;
    
    private Image img;
    [SerializeField]
    private List<SceneInfo> listSceneInfo;

    public SceneInfo PreScene;
    
    [Inject] private DiContainer container;
    [Inject] private PlayerManager _pm;
    [Inject] private InventoryController _ic;
    [Inject] private Ads.AdvertisementManager _am;
    [Inject] private TalkingDataController _tdc;

    /// <summary>
    /// Awake replaces the field initializer's Instance with this component. It first resets saved
    /// activation states, so recorded objects are in place before any Start runs.
    /// </summary>
    private void Awake()
    {
        img = GetComponent<Image>();
        ReSetActivation();
        Instance = this;
    }

    private void Start()
    {
        _pm.gameData.UpdateView();
        ShowTGPanel();
    }

    /// <summary>
    /// Union drops objects that appear under more than one root, so each recorder's CheckActivation
    /// runs once per call.
    /// </summary>
    public void ReSetActivation()
    {
        foreach(ActivationRecorder n in SceneRoot.Descendants()
            .Union(FeatureRoot.Descendants())
            .Union(UIRoot.Descendants())
            .Where(n=>n.GetComponent<ActivationRecorder>())
            .Select(n=>n.GetComponent<ActivationRecorder>()))
            n.CheckActivation();
    }

    /// <summary>
    /// The fade-in tween starts when this method is called, and raycastTarget blocks clicks from
    /// then on. After the image is opaque, ActionWhenBlack runs. When it completes, the fade-out
    /// starts. Each of its items then waits FadeTime, which is the fade-out length, before
    /// ActionWhenFinish runs. Input is re-enabled only when ActionWhenFinish completes.
    /// </summary>
    public IObservable<Unit> ShowBlackScreen(IObservable<Unit> ActionWhenBlack, IObservable<Unit> ActionWhenFinish, float FadeTime)
    {
        img.raycastTarget = true;

        return img.DOFade(1f, FadeTime).SetEase(Ease.OutQuad).OnCompleteAsObservable()
            .SelectMany(ActionWhenBlack.DoOnCompleted(()=>img.DOFade(0f, FadeTime).SetEase(Ease.InQuad).OnCompleteAsObservable()))
            .SelectMany(Observable.Timer(TimeSpan.FromSeconds(FadeTime)))
            .SelectMany(ActionWhenFinish.DoOnCompleted(()=>img.raycastTarget=false));
    }

    public void ShowScene(int nSceneIndex)
    {
        // Locked indexes get a message instead of a load. For example, with 30 scenes and
        // unlockMaxLevelIndex 5, index 29 shows the ending-lock text, index 30 the cleared-all
        // text and index 7 the ordinary lock text.
        if (nSceneIndex > _pm.gameData.unlockMaxLevelIndex)
        {
            if (nSceneIndex == listSceneInfo.Count - 1)
            {
                LockInfoPanel.transform.Find("txtLock").GetComponent<Text>().text =
                    MultiLanguageDataMgr.Instance.GetString("结局锁关提示");
            }else if (nSceneIndex >= listSceneInfo.Count)
            {
                LockInfoPanel.transform.Find("txtLock").GetComponent<Text>().text =
                    MultiLanguageDataMgr.Instance.GetString("通关提示");
            }
            else
            {
                LockInfoPanel.transform.Find("txtLock").GetComponent<Text>().text =
                    MultiLanguageDataMgr.Instance.GetString("锁关提示");
            }
            
            LockInfoPanel.SetActive(true);
            return;
        }
        
        SceneInfo scene = listSceneInfo[nSceneIndex];
        StartCoroutine(ShowScene(scene));
    }
    
    /// <summary>
    /// The loading panel stays up for two seconds of scaled time. After that, old scene and feature
    /// objects are destroyed before EnterScene and the new prefab is instantiated.
    /// </summary>
    IEnumerator ShowScene(SceneInfo scene)
    {
        foreach (Transform tfChild in UIRoot.transform)
        {
            tfChild.gameObject.SetActive(false);
        }
        
        LoadingPanel.transform.Find("txtLevelIndex").GetComponent<Text>().text = scene.name;
        LoadingPanel.transform.Find("txtDes").GetComponent<Text>().text = MultiLanguageDataMgr.Instance.GetString(scene.name+"关加载描述");
        LoadingPanel.SetActive(true);

        yield return new WaitForSeconds(2f);
        LoadingPanel.SetActive(false);
        
        ClearRoots();
        
        _pm.EnterScene(scene);

        UIRoot.transform.Find("GameUIPanel").GetChild(2).gameObject.SetActive(false);
        UIRoot.transform.Find("GameUIPanel").GetChild(3).gameObject.SetActive(false);

        // PreScene is set before instantiation, so anything the prefab runs already sees the new
        // scene. Restart, next-level and win handling all rely on this value.
        PreScene = scene;
        container.Inject(container.InstantiatePrefab(scene.Prefab, SceneRoot.transform));
        UIRoot.transform.Find("GameUIPanel").gameObject.SetActive(true);
        CtrlRoot.SetActive(false);
        List<string> listLevelStrings = new List<string>();
        listLevelStrings.Add("4");
        listLevelStrings.Add("8");
        listLevelStrings.Add("20");
        // Only the levels named 4, 8 and 20 offer the evaluation panel, and even then only while
        // the saved flag allows it.
        if (listLevelStrings.Contains(scene.name))
        {
            ShowEvaluatePanel();
        }      
    }
    

    public void ShowFeature(GameObject feature)
    {
        container.Inject(container.InstantiatePrefab(feature, FeatureRoot.transform));
    }

    public void CloseFeature()
    {
        FeatureRoot.Children().Destroy();
    }

    void ClearRoots()
    {
        SceneRoot.Children().Destroy();
        FeatureRoot.Children().Destroy();
    }

    public void SelectLevel()
    {
        // The time scale is reset in case the game was paused, and the first UIRoot child is then
        // the only panel shown.
        Time.timeScale = 1;
        ClearRoots();
        
        foreach (Transform tfChild in UIRoot.transform)
        {
            tfChild.gameObject.SetActive(false);
        }
        UIRoot.transform.GetChild(0).gameObject.SetActive(true);

        CtrlRoot.SetActive(true);
    }

    public void LevelWin(bool winCheck)
    {
        foreach (Transform tfChild in UIRoot.transform)
        {
            tfChild.gameObject.SetActive(false);
        }

        // Scene names must parse as integers. For example, name "5" gives current index 4 and next
        // index 5.
        int curLevelIndex = Int32.Parse(PreScene.name) - 1;
        int nextLevelIndex = curLevelIndex + 1;

        if (winCheck)
        {
            UIRoot.transform.GetChild(1).gameObject.SetActive(true);
            UIRoot.transform.GetChild(1).gameObject.GetComponent<CanvasGroup>().alpha = 0;
            UIRoot.transform.GetChild(1).gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _tdc.OnEvent("关卡胜利："+PreScene.name);
            // passMaxLevelIndex only moves forward. Replaying an earlier level does not lower it.
            if (curLevelIndex > _pm.gameData.passMaxLevelIndex)
            {
                PassLevel(curLevelIndex);
            }

            if (nextLevelIndex > _pm.gameData.unlockMaxLevelIndex)
            {
                // The last index is kept for the ending level, so a normal win never unlocks it.
                // Only the ending check below does.
                if (nextLevelIndex < listSceneInfo.Count - 1)
                {
                    UnlockLevel(nextLevelIndex);
                }
            }
            
            //播放广告
            if (PreScene.name != "1" && PreScene.name != "30")
            {  
                _am.ShowInterstitial();
            }
        }
        else
        {
            UIRoot.transform.GetChild(2).gameObject.SetActive(true);
            UIRoot.transform.GetChild(2).gameObject.GetComponent<CanvasGroup>().alpha = 0;
            UIRoot.transform.GetChild(2).gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            _tdc.OnEvent("关卡失败："+PreScene.name);
        }

        // This check runs on both win and loss. Once the player's collected endings reach one less
        // than the collection size, the last scene is unlocked.
        if (_pm.gameData.listEndingString.Count ==
            EndingCollections.Instance.listCollection.Count - 1)
        {
            UnlockLevel(listSceneInfo.Count - 1);
        }
    }

    public void RestartLevel()
    {
        Time.timeScale = 1;
        StartCoroutine(ShowScene(PreScene));
    }

    public void NextLevel()
    {
        // If PreScene is not in the list, IndexOf gives -1 and nextIndex becomes 0. ShowScene(int)
        // still applies the lock checks.
        int nextIndex = listSceneInfo.IndexOf(PreScene) + 1;
        if (nextIndex < 1 && nextIndex > listSceneInfo.Count - 1)
        {
            return;
        }
        ShowScene(nextIndex);
    }

    public void PassLevel(int nIndex)
    {
        _pm.gameData.passMaxLevelIndex = nIndex;
        _pm.gameData.SaveData();
        
        // The message uses the one-based level number. For example, PassLevel(4) publishes
        // "Pass5", and UnlockLevel(4) likewise publishes "UnlockLevel5".
        MessageBroker.Default.Publish("Pass"+(nIndex+1));
    }

    public void UnlockLevel(int nIndex)
    {
        _pm.gameData.unlockMaxLevelIndex = nIndex;
        _pm.gameData.SaveData();

        MessageBroker.Default.Publish("UnlockLevel" + (nIndex + 1));
    }

    public void OpenWebLink(string url)
    {
        // An empty url is ignored, so a button with no link configured does nothing.
        if (url=="")
        {
            return;
        }
        Application.OpenURL(url);
    }
    
    public void ShowEvaluatePanel()
    {
        if (_pm.gameData.bShowEvaluatePanel)
        {
            EvaluatePanel.SetActive(true);
        }
    }

    public void DontShowEvaPanelAgain()
    {
        _pm.gameData.bShowEvaluatePanel = false;
        _pm.gameData.SaveData();
    }
    

    public void ShowTGPanel()
    {
        if (_pm.gameData.bShowTGPanel)
        {
            // Range with integer bounds excludes the maximum and returns 1 to 4, so the Canting
            // panel appears about one time in four.
            if (UnityEngine.Random.Range(1, 5) == 1)
            {
                CantingPanel.SetActive(true);
            }
            else
            {
                HuanggongPanel.SetActive(true);
            }
        }
        else
        {
            _pm.gameData.bShowTGPanel = true;
            _pm.gameData.SaveData();
        }
    }
}
