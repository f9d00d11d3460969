using System.Reflection;
using Ads;
using ByteDance.Union;
using UnityEngine;
using Xunit;

public class J21_AdsTests
{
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
        Assert.Equal(loaded + 1, SDK.AdsLoaded);
        Assert.False(Banner(adm));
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
        Assert.Contains("2-1", pm.gameData.listUnlockedTips);

        // Wins past the free time: the first interstitial is skipped, the second shows.
        int shown = SDK.FullScreenVideosShown;
        EngineLoop.Step(60f);
        gsm.LevelWin(true);
        gsm.LevelWin(true);
        Assert.Equal(shown + 1, SDK.FullScreenVideosShown);

        // Removal hides the banner and stops interstitials.
        GameHost.RemoveAd.Check(1);
        Assert.False(Banner(adm));
        EngineLoop.Step(60f);
        gsm.LevelWin(true);
        World.Frames(2);
        Assert.False(Banner(adm));
        Assert.Equal(shown + 1, SDK.FullScreenVideosShown);
    }

    [Fact]
    public void InterstitialWaitsOutFreeTimeSkipsOnceThenKeepsItsInterval()
    {
        World.Start();
        World.GameScene();
        var adm = World.Resolve<AdvertisementManager>();
        int shown = SDK.FullScreenVideosShown;
        // GameHost's settings: 60 s free, one skip, 60 s apart; a call in the free time uses no skip.
        adm.ShowInterstitial();
        EngineLoop.Step(58f);
        adm.ShowInterstitial();
        EngineLoop.Step(2f);
        adm.ShowInterstitial();
        Assert.Equal(shown, SDK.FullScreenVideosShown);
        adm.ShowInterstitial();
        Assert.Equal(shown + 1, SDK.FullScreenVideosShown);
        EngineLoop.Step(59f);
        adm.ShowInterstitial();
        Assert.Equal(shown + 1, SDK.FullScreenVideosShown);
        EngineLoop.Step(1.5f);
        adm.ShowInterstitial();
        Assert.Equal(shown + 2, SDK.FullScreenVideosShown);
    }
}
