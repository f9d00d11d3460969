/*
 * Exercises the in-level tips panel. Tips unlock in order, each paid for by one rewarded video,
 * and slot colours and text follow the unlocked set. The unlock survives a restart in another
 * language.
 */
using Analytics;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J16_TipsTests
{
    /// <summary>
    /// Slot tints built from 0 to 255 RGB components.
    /// </summary>
    static readonly Color Green = new Color(193f / 255f, 236f / 255f, 110f / 255f), Blue = new Color(116f / 255f, 209f / 255f, 243f / 255f);

    /// <summary>
    /// Enters the level and waits until the scene manager reports PreScene. It then activates the
    /// tips panel that the assertions read.
    /// </summary>
    static TipsPanel OpenTips(int level = 0)
    {
        var gsm = World.GameScene();
        gsm.ShowScene(level);
        Assert.True(GameHost.RunUntil(() => gsm.PreScene));
        var tips = World.Find<TipsPanel>();
        tips.gameObject.SetActive(true);
        return tips;
    }

    static Color Slot(TipsPanel t, int i) => t.transform.Find("提示" + i).GetComponent<Image>().color;
    static Text Tip(TipsPanel t, int i) => t.transform.Find("提示" + i + "/TextTips").GetComponent<Text>();

    [Fact]
    public void J16_Tips()
    {
        World.Start();
        var tips = OpenTips();
        Assert.Equal(Green, Slot(tips, 1));
        Assert.Equal(Blue, Slot(tips, 2));
        AnalyticsService.Events.Clear();
        // Unlocking tip 1 whitens its slot, turns slot 2 green and shows the text with the bg
        // cover hidden. It also logs a level-specific event and a general one.
        tips.GetCurLevelTips(1);
        Assert.Equal(Color.white, Slot(tips, 1));
        Assert.Equal(Green, Slot(tips, 2));
        Assert.Equal("先点灯", Tip(tips, 1).text);
        Assert.True(Tip(tips, 1).gameObject.activeSelf);
        Assert.False(tips.transform.Find("提示1/bg").gameObject.activeSelf);
        Assert.Equal(new[] { "查看关卡1提示", "查看关卡提示" }, AnalyticsService.Events);
        MultiLanguageDataMgr.Instance.ChangeLanguage(GameLanguageManager.SupportedLanguage.English);
        World.Start(Application.persistentDataPath);
        tips = OpenTips();
        Assert.Equal("Switch on the lamp first", Tip(tips, 1).text);
        Assert.Equal(Color.white, Slot(tips, 1));
    }

    [Fact]
    public void Tips_OutOfOrderRefused_RepeatPaidOnce_MissingRows()
    {
        World.Start();
        var tips = OpenTips();
        var shown = SDK.RewardVideosShown;
        // Tip 2 before tip 1 shows no video and stays blue. The repeated tip 1 costs nothing, so
        // two videos are shown in all.
        tips.GetCurLevelTips(2);
        Assert.Equal(shown, SDK.RewardVideosShown);
        Assert.Equal(Blue, Slot(tips, 2));
        tips.GetCurLevelTips(1);
        tips.GetCurLevelTips(1);
        tips.GetCurLevelTips(2);
        Assert.Equal(shown + 2, SDK.RewardVideosShown);
        // Tip ids are level then tip number, so level index 0 is stored as level 1.
        Assert.Equal(new[] { "1-1", "1-2" }, World.Resolve<PlayerManager>().gameData.listUnlockedTips);
        Assert.Equal("再点门", Tip(tips, 2).text);
        // A missing row gives an empty string for level 3 but null for tip 2 of level 2.
        Assert.Equal("", tips.GetTips("3", "1"));
        Assert.Null(tips.GetTips("2", "2"));
    }
}
