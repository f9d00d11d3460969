/*
 * Tests entering, restarting and leaving levels of the game scene, reading panels by path under
 * the GameScene object. Go resolves a path below GameScene, Txt reads a Text under Panels, and
 * Scene is the parent the level prefab is copied into. The first test follows a click on level 1
 * through the loading panel to the spawned level and back to level select. The second covers the
 * lock texts, NextLevel and when the evaluation panel appears.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J04_EnterLevelTests
{
    static GameObject Go(string p) => GameObject.Find("GameScene").transform.Find(p).gameObject;
    static string Txt(string p) => Go("Panels/" + p).GetComponent<Text>().text;
    static string Lock => Txt("LockInfoPanel/txtLock");
    static Transform Scene => Go("SceneRoot").transform;

    [Fact]
    public void J4_EnterAndLeaveALevel()
    {
        World.Start();
        var gsm = World.GameScene();
        World.Click(World.Find<SelectLevelRootManager>().transform.Find("Mask/root/Page1/1").gameObject);
        World.Frames(3);
        Assert.Equal(("1", "第一关：打开房门"), (Txt("LoadingPanel/txtLevelIndex"), Txt("LoadingPanel/txtDes")));
        World.Frames(100);
        // After 103 frames the loading panel still covers an empty scene root; the level appears
        // within the next 20.
        Assert.True(Go("Panels/LoadingPanel").activeSelf && Scene.childCount == 0 && !Go("UIRoot/SelectLevelPage").activeSelf);
        World.Frames(20);
        Assert.Equal(("Level1(Clone)", "level1"), (Scene.GetChild(0).name, World.Resolve<PlayerManager>().CurrentSceneID));
        var ui = Go("UIRoot/GameUIPanel").transform;
        Assert.True(ui.gameObject.activeSelf);
        Assert.False(ui.GetChild(2).gameObject.activeSelf || ui.GetChild(3).gameObject.activeSelf || Go("CtrlRoot").activeSelf || Go("Panels/LoadingPanel").activeSelf);

        var level = Scene.GetChild(0);
        gsm.RestartLevel();
        World.Frames(125);
        Assert.NotSame(level, Scene.GetChild(0));
        // A paused timeScale of 0 is back to 1 one frame after SelectLevel.
        Time.timeScale = 0;
        gsm.SelectLevel();
        World.Frames(1);
        Assert.Equal((0, 1f), (Scene.childCount, Time.timeScale));
        Assert.True(Go("UIRoot/SelectLevelPage").activeSelf && Go("CtrlRoot").activeSelf && !ui.gameObject.activeSelf);
    }

    [Fact]
    public void LockedTextsNextLevelAndRatingPanel()
    {
        World.Start();
        var gsm = World.GameScene();
        var gd = World.Resolve<PlayerManager>().gameData;
        gsm.ShowScene(1);
        Assert.Equal("该关卡尚未解锁", Lock);
        gsm.ShowScene(2);
        Assert.Equal("收集其他结局后解锁", Lock);
        Assert.True(Go("Panels/LockInfoPanel").activeSelf);
        gd.unlockMaxLevelIndex = 2;
        gsm.PreScene = GameHost.Levels[1];
        gsm.NextLevel();
        World.Frames(125);
        Assert.Equal("Level3(Clone)", Scene.GetChild(0).name);
        gsm.NextLevel();
        Assert.Equal("恭喜通关", Lock);

        GameHost.Set(gsm, "listSceneInfo", new[] { "5", "4", "8", "20", "4" }
            .Select(n => GameHost.Asset<SceneInfo>(n, s => s.Prefab = EngineLoop.MakePrefab(new GameObject()))).ToList());
        gd.unlockMaxLevelIndex = 4;
        var eva = Go("Panels/EvaluatePanel");
        for (int i = 0; i < 5; i++)
        {
            if (i == 4) gsm.DontShowEvaPanelAgain();
            gsm.ShowScene(i);
            World.Frames(125);
            // With i % 4 > 0, i=0 and i=4 leave the panel hidden and i=1 to 3 show it; i=4 stays
            // hidden because DontShowEvaPanelAgain ran first.
            Assert.Equal(i % 4 > 0, eva.activeSelf);
            eva.SetActive(false);
        }
        Assert.Equal(19, gd.unlockMaxLevelIndex);
        // Reloading from the save shows the opt-out was stored.
        gd.ReadData();
        Assert.False(gd.bShowEvaluatePanel);
    }
}
