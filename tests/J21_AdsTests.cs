/*
 * Checks ads inside a level. A locker or a shown additional banner holds off the normal banner,
 * and a rewarded video pays for a tip. Full-screen videos after wins are spaced by time.
 */
using System.Reflection;
using Ads;
using ByteDance.Union;
using UnityEngine;
using Xunit;

public class J21_AdsTests
{
    /// <summary>
    /// True while the manager's private _shownBanner is set; also used by the purchase tests.
    /// </summary>
    public static bool Banner(AdvertisementManager adm) =>
        typeof(AdvertisementManager).GetField("_shownBanner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(adm) != null;

    [Fact]
    public void J21_Ads()
    {
        World.Start();
        var gsm = World.GameScene();
        var adm = World.Resolve<AdvertisementManager>();
        var pm = World.Resolve<PlayerManager>();
        pm.gameData.unlockMaxLevelIndex = 1;
        gsm.ShowScene(1);
        Assert.True(GameHost.RunUntil(() => gsm.PreScene, 300));
        Assert.True(Banner(adm));

        // A banner locker and a shown additional banner each hold the normal banner off.
        int loaded = SDK.AdsLoaded;
        // Adds a rect, an additional banner tied to it that hides the normal banner while showing,
        // and a banner locker.
        var level = World.Level(l =>
        {
            var rect = new GameObject("Rect", typeof(RectTransform));
            rect.transform.SetParent(l.transform);
            var extra = GameHost.Child(l, "Extra", typeof(ToutiaoAdditionalBannerController)).GetComponent<ToutiaoAdditionalBannerController>();
            extra._ReferenceRect = (RectTransform)rect.transform;
            extra.UseOnChineseVersion = extra._HideNormalBannerWhenShowing = true;
            GameHost.Child(l, "Locker", typeof(BannerLockerScript));
        });
        World.Frames(2);
        // The additional banner loads one ad.
        Assert.Equal(loaded + 1, SDK.AdsLoaded);
        Assert.False(Banner(adm));
        // Removing the locker is not enough while the additional banner shows. Hiding its rect
        // lets the normal banner return.
        level.transform.Find("Locker").gameObject.SetActive(false);
        World.Frames(2);
        Assert.False(Banner(adm));
        level.transform.Find("Rect").gameObject.SetActive(false);
        World.Frames(2);
        Assert.True(Banner(adm));

        // The opened tips panel pays a tip for a rewarded video.
        int videos = SDK.RewardVideosShown;
        var tips = World.Find<TipsPanel>();
        tips.gameObject.SetActive(true);
        tips.GetCurLevelTips(1);
        Assert.Equal(videos + 1, SDK.RewardVideosShown);
        // Level index 1 stores its first tip as 2-1.
        Assert.Contains("2-1", pm.gameData.listUnlockedTips);

        // Wins: GameHost's settings give 60 s free, one skip, 60 s apart; a win in the free time uses no skip.
        int shown = SDK.FullScreenVideosShown;
        gsm.LevelWin(true);
        EngineLoop.Step(60f);
        gsm.LevelWin(true);
        Assert.Equal(shown, SDK.FullScreenVideosShown);
        gsm.LevelWin(true);
        Assert.Equal(shown + 1, SDK.FullScreenVideosShown);
        // 59 s after the last video is still inside the spacing. After 1.5 s more, 60.5 s in all,
        // the next video shows.
        EngineLoop.Step(59f);
        gsm.LevelWin(true);
        Assert.Equal(shown + 1, SDK.FullScreenVideosShown);
        EngineLoop.Step(1.5f);
        gsm.LevelWin(true);
        Assert.Equal(shown + 2, SDK.FullScreenVideosShown);
    }
}
