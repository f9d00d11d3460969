/*
 * Tests the outcome of a level. Play points PreScene at a level asset, builds a level whose node E
 * carries a win or lose action for the given ending, clicks it and waits 40 frames. P packs the
 * saved pass and unlock indices with the count of full-screen videos shown, so each assert checks
 * progress and ads together. The first test checks sounds, published messages, panels and
 * analytics events; the second checks that progress never goes back.
 */
using System.Collections.Generic;
using ByteDance.Union;
using UniRx;
using UnityEngine;
using Xunit;

public class J05_WinLoseTests
{
    static PlayerManager.GameData gd;

    static void Start()
    {
        World.Start();
        World.GameScene();
        gd = World.Resolve<PlayerManager>().gameData;
    }

    static void Play(int level, string ending, bool win = true)
    {
        // Levels from 3 up use a bare asset named 30, which leaves passMaxLevelIndex at 29 on a
        // win.
        GameSceneManager.Instance.PreScene = level < 3 ? GameHost.Levels[level] : GameHost.Asset<SceneInfo>("30", s => { });
        World.Click(World.Level(l =>
        {
            var n = GameHost.ClickNode(l, "E");
            GameHost.Set(n.AddComponent(win ? typeof(LevelWinAction) : typeof(LevelLoseAction)), "endingInfoName", ending);
        }).transform.Find("E").gameObject);
        World.Frames(40);
    }

    static (int, int, int) P => (gd.passMaxLevelIndex, gd.unlockMaxLevelIndex, SDK.FullScreenVideosShown);
    static CanvasGroup Panel(int i) => GameObject.Find("UIRoot").transform.GetChild(i).GetComponent<CanvasGroup>();
    static void Sound(string clip) => Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.clip.name == clip);

    [Fact]
    public void J5_WinOrLoseALevel()
    {
        Start();
        var got = new List<string>();
        MessageBroker.Default.Receive<string>().Subscribe(got.Add);
        int ads = SDK.FullScreenVideosShown;
        Play(0, "1-1");
        Sound("Audio_Win");
        Assert.Equal(new[] { "ending1-1", "Pass1", "UnlockLevel2" }, got);
        Assert.Equal((true, 1f), (Panel(1).gameObject.activeSelf, Panel(1).alpha));
        Assert.Contains("关卡胜利：1", Analytics.AnalyticsService.Events);
        gd.ReadData();
        Assert.Equal((0, 1, ads), P);
        Assert.Equal("1-1", gd.listEndingString[0]);

        Play(1, "2-1", false);
        Sound("Audio_Lose");
        Assert.Equal((false, 1f), (Panel(1).gameObject.activeSelf, Panel(2).alpha));
        Assert.Contains("关卡失败：2", Analytics.AnalyticsService.Events);
        Assert.Equal((0, 2, ads), P);
    }

    [Fact]
    public void ProgressOnlyMovesForwardAndTheEndingLevelOpensLast()
    {
        Start();
        GameHost.Set(World.Resolve<Ads.AdvertisementManager>(), "_st", GameHost.AdsSettings(0, 0, 0));
        int ads = SDK.FullScreenVideosShown;
        // The ending level stays locked on a win before it.
        Play(1, "1-1");
        // Only the first win adds a full-screen video; later results keep the count at ads + 1.
        Assert.Equal((1, 0, ads + 1), P);
        Play(3, "1-1");
        Assert.Equal((29, 0, ads + 1), P);
        // The second of three endings opens it.
        Play(0, "2-1", false);
        Assert.Equal((29, 2, ads + 1), P);
        // A repeat win on level 0 lowers neither index.
        Play(0, "1-1");
        Assert.Equal((29, 2, ads + 1), P);
    }
}
