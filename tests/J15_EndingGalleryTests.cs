/*
 * Checks the ending gallery. An ending-prefixed unlock swaps a grid's lock cover for its small
 * picture, and the info panel shows the large picture with localized text. The unlocked list
 * survives a restart, and ending 30-1 also reports the all-achievements event once.
 */
using System.Linq;
using Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J15_EndingGalleryTests
{
    /// <summary>
    /// Grid i sits on page i + 1, so Grid(1) resolves to Page2/Grid1.
    /// </summary>
    static Transform Grid(int i) => EndingCollections.Instance.transform.Find($"结局Root/结局图Mask/Root/Page{i + 1}/Grid{i}");
    static string Txt(string path) => EndingCollections.Instance.transform.Find("EndingInfoPanel/View/" + path).GetComponent<Text>().text;

    [Fact]
    public void J15_EndingGallery()
    {
        World.Start();
        World.GameScene();
        Assert.Equal(new[] { "1-1", "2-1", "3-1" }, new[] { 0, 1, 2 }.Select(i => Grid(i).GetComponent<EndingCollectionGrid>().endingCollection.strId));
        World.Resolve<CollectionManager>().AddCollection("ending2-1");
        // Unlocking hides imgUnlock and shows imgEnd with the sprite from the small-picture
        // folder. Grid(0) is still locked and keeps its cover.
        Assert.False(Grid(1).Find("imgUnlock").gameObject.activeSelf);
        Assert.True(Grid(1).Find("imgEnd").gameObject.activeSelf);
        Assert.Same(Resources.Load<Sprite>("Endings/小图/2-1"), Grid(1).Find("imgEnd").GetComponent<Image>().sprite);
        Assert.True(Grid(0).Find("imgUnlock").gameObject.activeSelf);
        MultiLanguageDataMgr.Instance.ChangeLanguage(GameLanguageManager.SupportedLanguage.Japanese);
        Grid(1).GetComponent<EndingCollectionGrid>().ShowEndingInfoPanel();
        Assert.Equal("鍵", Txt("txtItem"));
        Assert.Equal("鍵を見つけた", Txt("Des/txtDes"));
        Assert.Same(Resources.Load<Sprite>("Endings/大图/2-1"), EndingCollections.Instance.transform.Find("EndingInfoPanel/View/imgItem").GetComponent<Image>().sprite);
        World.Start(Application.persistentDataPath);
        World.GameScene();
        Assert.False(Grid(1).Find("imgUnlock").gameObject.activeSelf);
        Assert.Equal(new[] { "2-1" }, World.Resolve<PlayerManager>().gameData.listEndingString);
    }

    [Fact]
    public void Ending30_1_ReportsAllAchievementsOnce_NoRowShowsId()
    {
        World.Start();
        World.GameScene();
        AnalyticsService.Events.Clear();
        var ec = EndingCollections.Instance;
        // Builds a fourth grid by hand for ending 30-1, with the two children the grid updates.
        // Its collection is added to the gallery's list so the unlock message can find it.
        var grid = GameHost.Child(ec.gameObject, "结局Root/结局图Mask/Root/Grid3", typeof(EndingCollectionGrid));
        GameHost.Child(grid, "imgUnlock");
        GameHost.Child(grid, "imgEnd", typeof(Image));
        ec.listCollection.Add(grid.GetComponent<EndingCollectionGrid>().endingCollection = new EndingCollection("30-1"));
        var cm = World.Resolve<CollectionManager>();
        cm.AddCollection("ending30-1");
        cm.AddCollection("ending30-1");
        cm.AddCollection("ending1-1");
        // The repeated 30-1 message adds no event or entry, and the all-achievements event
        // directly follows 30-1's own unlock event.
        Assert.Equal(new[] { "解锁结局30-1", "达成全成就", "解锁结局1-1" }, AnalyticsService.Events);
        Assert.Equal(new[] { "30-1", "1-1" }, World.Resolve<PlayerManager>().gameData.listEndingString);
        grid.GetComponent<EndingCollectionGrid>().ShowEndingInfoPanel();
        // With no language row for 30-1, the title falls back to the id and the description is
        // empty.
        Assert.Equal("30-1", Txt("txtItem"));
        Assert.Equal("", Txt("Des/txtDes"));
    }
}
