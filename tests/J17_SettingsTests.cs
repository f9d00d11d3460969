/*
 * Covers the settings panel: switching language by dropdown index, toggling mute, unlocking all
 * levels and clearing data. The chosen language and the cleared progress persist across a restart.
 * The device language is used when no language is saved.
 */
using Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J17_SettingsTests
{
    // Level 1 entered, then the settings panel opened.
    static ConfigPanel Open()
    {
        World.GameScene();
        World.Click(World.Find<SelectLevelRootManager>().transform.Find("Mask/root/Page1/1").gameObject);
        var panel = World.Find<ConfigPanel>();
        // Waits, up to the limit of 300, until the panel's parent shows with the level. The panel
        // itself is then activated by hand.
        Assert.True(GameHost.RunUntil(() => panel.transform.parent.gameObject.activeSelf, 300));
        panel.gameObject.SetActive(true);
        World.Frames(1);
        return panel;
    }

    /// <summary>
    /// Restarts with a reset engine loop and the given device language. It then sets the game up on
    /// the saved-data folder, so the language is chosen at startup.
    /// </summary>
    static void Boot(SystemLanguage device)
    {
        World.Start();
        EngineLoop.Reset();
        Application.systemLanguage = device;
        GameHost.Setup(Application.persistentDataPath);
    }

    static string Text(string key) => MultiLanguageDataMgr.Instance.GetString(key);

    [Fact]
    public void J17_SettingsAndLanguage()
    {
        World.Start();
        var panel = Open();
        Assert.Equal(0, panel.dropdownLanguage.value);
        // Index 1 yields English strings and index 2 Japanese ones.
        panel.ChangeLanguage(1);
        Assert.Equal("This level is locked", Text("锁关提示"));
        panel.ChangeLanguage(2);
        Assert.Equal("鍵", Text("钥匙"));

        // Mute saves a music volume of 0, and the second call unmutes and saves an effect volume
        // of 1.
        panel.Mute();
        var sh = World.Resolve<SaveHandler>();
        Assert.Equal(0f, sh.GetValue(sh.SystemTitles.BackgroundMusicVolumeTitle, 1f));
        panel.Mute();
        Assert.Equal(1f, sh.GetValue(sh.SystemTitles.EffectSoundVolumeTitle, 0f));

        var data = World.Resolve<PlayerManager>().gameData;
        var level3 = World.Find<SelectLevelRootManager>().transform.Find("Mask/root/Page1/3").GetComponent<Image>();
        // Unlocking all levels sets the highest unlocked index to 29 and removes the lock material
        // from level 3's button.
        panel.UnlockAllLevel();
        Assert.Equal(29, data.unlockMaxLevelIndex);
        Assert.Null(level3.material);
        data.passMaxLevelIndex = 2;
        data.listEndingString.Add("1-1");
        StoreService.MarkPaid(InAppPurchseController.RemoveAdsProductId);
        World.Find<TopPanel>().RemoveAd();
        Assert.True(GameHost.RemoveAd.IsComplete);
        // ClearData resets unlock to 0 and pass to -1, and empties the endings. It also restores
        // the lock material and undoes the remove-ads purchase.
        panel.ClearData();
        Assert.Equal((0, -1, 0), (data.unlockMaxLevelIndex, data.passMaxLevelIndex, data.listEndingString.Count));
        Assert.NotNull(level3.material);
        Assert.False(GameHost.RemoveAd.IsComplete);

        // A restart shows and speaks the saved language, not the device's.
        World.Start(Application.persistentDataPath);
        Assert.Equal(2, Open().dropdownLanguage.value);
        Assert.Equal("ステージ1：ドアを開ける", Text("1关加载描述"));
        Assert.Equal(-1, World.Resolve<PlayerManager>().gameData.passMaxLevelIndex);
    }

    [Fact]
    public void DeviceLanguageAndFallbacks()
    {
        Boot(SystemLanguage.English);
        var panel = Open();
        Assert.Equal((1, "Key"), (panel.dropdownLanguage.value, Text("钥匙")));
        // A key with no row comes back unchanged. Index 5, beyond the dropdown's entries, falls
        // back to Chinese and is saved.
        Assert.Equal("无此键", Text("无此键"));
        panel.ChangeLanguage(5);
        Assert.Equal("钥匙", Text("钥匙"));
        Assert.Equal(GameLanguageManager.SupportedLanguage.Chinese, World.Resolve<PlayerManager>().gameData.curLanguage);
        // An unknown device language also starts in Chinese.
        Boot(SystemLanguage.Unknown);
        Assert.Equal(GameLanguageManager.SupportedLanguage.Chinese, ReferenceHandler.GameLanguageManager.CurrentLanguage);
    }
}
