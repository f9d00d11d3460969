/*
 * Holds player progress and position, backed by the injected SaveHandler. CurrentLevel and
 * CurrentSceneID read and write the save store directly, through ids taken from Settings. GameData
 * keeps flags, level indices and unlocked lists in memory and saves them as one object. Initialize
 * loads GameData at once, then waits for the asset bundle handler's init command to complete
 * before it queues loading the NumericalSettings asset. EnterScene records the entered scene and
 * can raise the unlocked level index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Zenject;

public class PlayerManager : IInitializable
{
    /// <summary>
    /// Command title under which InitNumericalSettings queues the settings load.
    /// </summary>
    public static readonly string InitTitle = "PlayerManagerInit";

    public class AnalysisStateChangeMessage
    {
    }

    [Serializable]
    public class AnalysisItemInfo
    {
        public string ItemId;
        public DateTime StartTime;
    }

    [Serializable]
    public class Settings
    {
        // 玩家当前场景id
        public SQLIdHolder CurrentSceneID;
        public SQLIdHolder CurrentLevelID;
        public SQLIdHolder GameDataID;

        public AssetBundleDownloadHandler.AssetBundleInfo NumericalSettingsAb;
        public List<string> DefaultSceneIdList;
    }

    /// <summary>
    /// Persisted progress object. ReadData replaces every field with the stored copy, and SaveData
    /// writes the whole instance under gameDataID.
    /// </summary>
    public class GameData
    {
        private SaveHandler _sh;
        private SQLIdHolder gameDataID;

        public bool bPlayStartMovie;    // 第一次进入游戏放开场动画
        public bool bPlayCourseMovie;   // 第一次进入26关放攻略动画
        public bool bShowEvaluatePanel; // 第一次胜利弹出好评提示
        public bool bShowTGPanel;       // 通过25关弹出图鉴界面

        public int unlockMaxLevelIndex = 0;     // 已解锁最高场景号，从0开始
        public int passMaxLevelIndex = -1;      // 已通关最高场景号，不从0开始，-1表示未解锁
        public List<string> listItemInfoString; // 玩家已解锁道具信息
        public List<string> listEndingString;   // 玩家当前达成结局信息
        public List<string> listUnlockedTips;   // 已查看过文案ID
        public GameLanguageManager.SupportedLanguage curLanguage;

        public GameData(SQLIdHolder sQLIdHolder, SaveHandler saveHandler)
        {
            _sh = saveHandler;
            bPlayStartMovie = true;
            bPlayCourseMovie = true;
            bShowEvaluatePanel = true;
            bShowTGPanel = false;
            gameDataID = sQLIdHolder;
            unlockMaxLevelIndex = 0;
            passMaxLevelIndex = -1;
            listItemInfoString = new List<string>();
            listEndingString = new List<string>();
            listUnlockedTips = new List<string>();

            // The starting language comes from the language manager; ReadData later overwrites it
            // with the saved one.
            curLanguage = ReferenceHandler.GameLanguageManager.CurrentLanguage;
        }
        public void ReadData()
        {
            // The loaded lists are assigned rather than copied, so afterwards this instance holds
            // the same list objects as data.
            var data = _sh.GetValue(gameDataID, this);
            bPlayStartMovie = data.bPlayStartMovie;
            bPlayCourseMovie = data.bPlayCourseMovie;
            bShowEvaluatePanel = data.bShowEvaluatePanel;
            bShowTGPanel = data.bShowTGPanel;
            unlockMaxLevelIndex = data.unlockMaxLevelIndex;
            passMaxLevelIndex = data.passMaxLevelIndex;
            listItemInfoString = data.listItemInfoString;
            listEndingString = data.listEndingString;
            listUnlockedTips = data.listUnlockedTips;
            curLanguage = data.curLanguage;
            // Pushes the saved language back to the language manager, so the UI follows the save.
            ReferenceHandler.GameLanguageManager.CurrentLanguage = curLanguage;
        }
        public void SaveData()
        {
            if (_sh != null)
            {
                _sh.SetValue(gameDataID, this, true);
            }
        }
        public void UpdateView()
        {
            // Publishes the plain string "UpdateView"; SelectLevelRootManager listens for it to
            // refresh the lock, pass and ending marks.
            MessageBroker.Default.Publish("UpdateView");
        }

        public void ClearData()
        {
            bPlayStartMovie = true;
            bPlayCourseMovie = true;
            bShowEvaluatePanel = true;
            bShowTGPanel = false;
            unlockMaxLevelIndex = 0;
            passMaxLevelIndex = -1;
            listItemInfoString.Clear();
            listEndingString.Clear();
            listUnlockedTips.Clear();
            Resources.Load<Checkpoint>("Checkpoints/remove_ad").UnCheck(1);
            // Save then read, so the stored copy and the in-memory fields match before the view
            // refreshes.
            SaveData();
            ReadData();
            UpdateView();
        }
        public void UnlockAllLevel()
        {
            // Raises the unlocked index straight to 29, then runs the same save, read and refresh
            // sequence as ClearData.
            unlockMaxLevelIndex = 29;
            SaveData();
            ReadData();
            UpdateView();
        }
    }

    public int CurrentLevel
    {
        // CurrentLevel is 1-based and reads as 1 when nothing is stored.
        get => _sh.GetValue(_settings.CurrentLevelID, 1);
        private set => _sh.SetValue(_settings.CurrentLevelID, value, true);
    }

    public string CurrentSceneID
    {
        // The default is evaluated on every read, even when a value is stored, so
        // DefaultSceneIdList must hold at least CurrentLevel entries. For example, level 1 maps to
        // index 0.
        get => _sh.GetValue(_settings.CurrentSceneID, _settings.DefaultSceneIdList[CurrentLevel-1]);
        private set => _sh.SetValue(_settings.CurrentSceneID, value, true);
    }

    public Settings _settings;
    private NumericalSettings _numSettings;

    [Inject] private SaveHandler _sh;
    [Inject] private CommandHandler _ch;
    [Inject] private AssetBundleDownloadHandler _abm;

    public GameData gameData;
    public PlayerManager(Settings settings)
    {
        _settings = settings;
    }

    public void Initialize()
    {
        // GameData is read right away. The numerical settings wait until the asset bundle
        // handler's init command completes; Take(1) reacts to that only once.
        gameData = new GameData(_settings.GameDataID, _sh);
        gameData.ReadData();  // 提前读档

        MessageBroker.Default.Receive<CommandHandler.CommandCompleteMessage>().Where(n => n.CommandTitle == AssetBundleDownloadHandler.InitTitle)
            .Take(1).Subscribe(_ => { InitNumericalSettings(); });
    }

    void InitNumericalSettings()
    {
        // Only the LoadBundleCallback for the configured bundle is taken, once, and it loads the
        // asset. The command is queued before LoadAssetBundle is called.
        _ch.ExecuteCommandInFreeQueue(
            MessageBroker.Default.Receive<AssetBundleDownloadHandler.LoadBundleCallback>()
                .Where(n => n.bundleInfo== _settings.NumericalSettingsAb) .Take(1)
                .Do(n => { _numSettings = n.bundle.LoadAsset<NumericalSettings>("NumericalSettings"); })
                .AsUnitObservable(), CommandHandler.ExecuteType.AddToQueue, InitTitle);
        _abm.LoadAssetBundle(_settings.NumericalSettingsAb);
    }

    public IObservable<Unit> InitLevel()
    {
        // No per-level work yet: it returns a stream that emits one Unit and completes.
        return Observable.ReturnUnit();
    }

    public void EnterScene(SceneInfo info)
    {
        CurrentSceneID = info.ID;
        // Scene names are 1-based level numbers, so "5" gives index 4. A higher index raises
        // unlockMaxLevelIndex, which is not saved here. A non-numeric name makes int.Parse throw.
        var tmpCurLevel = int.Parse(info.name) - 1;
        if (tmpCurLevel>gameData.unlockMaxLevelIndex) {
            gameData.unlockMaxLevelIndex = tmpCurLevel;
        }
    }

}
