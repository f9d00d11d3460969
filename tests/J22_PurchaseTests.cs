/*
 * Checks the remove-ads purchase from the top panel. Only a paid remove-ads product completes it,
 * whether bought or restored. Completion shows the success panel and stops banners and
 * interstitials.
 */
using Ads;
using ByteDance.Union;
using Store;
using UnityEngine;
using Xunit;

public class J22_PurchaseTests
{
    /// <summary>
    /// Starts fresh, enters level 0 and waits until the top panel is active in the hierarchy.
    /// </summary>
    static TopPanel Enter()
    {
        World.Start();
        World.GameScene().ShowScene(0);
        var top = World.Find<TopPanel>();
        Assert.True(GameHost.RunUntil(() => top.gameObject.activeInHierarchy, 300));
        World.Frames(1);
        return top;
    }

    [Fact]
    public void J22_RemoveAdsPurchase()
    {
        var top = Enter();
        var adm = World.Resolve<AdvertisementManager>();
        Assert.True(J21_AdsTests.Banner(adm));
        StoreService.MarkPaid(InAppPurchseController.RemoveAdsProductId);
        top.RemoveAd();
        Assert.True(GameHost.RemoveAd.IsComplete);
        Assert.True(top.goSuccessPanel.activeSelf);
        World.Frames(1);
        Assert.False(J21_AdsTests.Banner(adm));
        int shown = SDK.FullScreenVideosShown;
        // 61 s passes the 60 s free time, yet neither interstitial call shows a video.
        EngineLoop.Step(61f);
        adm.ShowInterstitial();
        adm.ShowInterstitial();
        Assert.Equal(shown, SDK.FullScreenVideosShown);
    }

    [Fact]
    public void UnpaidBuyOrRestoreChangesNothing()
    {
        var top = Enter();
        // With only another product paid, neither buying nor restoring completes the removal.
        StoreService.MarkPaid("other");
        top.RemoveAd();
        top.RestoreBuy();
        World.Frames(1);
        Assert.False(GameHost.RemoveAd.IsComplete);
        Assert.False(top.goSuccessPanel.activeSelf);
        Assert.True(J21_AdsTests.Banner(World.Resolve<AdvertisementManager>()));
        // Once paid, a restore finds the product.
        StoreService.MarkPaid(InAppPurchseController.RemoveAdsProductId);
        top.RestoreBuy();
        Assert.True(GameHost.RemoveAd.IsComplete);
        Assert.True(top.goSuccessPanel.activeSelf);
    }
}
