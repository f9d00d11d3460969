/*
 * Drives the item gallery and the ending gallery's page swiper through the running game. Unlock
 * messages sent to CollectionManager reveal a grid's picture, and the info panel shows text in the
 * current language. The unlock survives a restart on the saved-data folder, while repeated or
 * unknown messages are filtered out. Quick drags turn pages; slow or tiny ones snap back.
 */
using Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J14_ItemGalleryTests
{
    /// <summary>
    /// First grid of the item gallery's page. It is a property, so each use looks it up again and
    /// finds the current world's object after a restart.
    /// </summary>
    static Transform Grid => World.Find<ItemCollections>().transform.Find("道具Root/道具图Mask/Root/Page1/Grid0");
    static string Txt(Transform p, string path) => p.Find(path).GetComponent<Text>().text;

    [Fact]
    public void J14_ItemGallery()
    {
        World.Start();
        World.GameScene();
        var grid = Grid.GetComponent<ItemCollectionGrid>();
        Assert.Equal("钥匙", grid.itemCollection.strName);
        Assert.False(Grid.Find("imgItem").gameObject.activeSelf);
        // The message is the GetItem prefix followed by the item name the grid holds.
        World.Resolve<CollectionManager>().AddCollection("GetItem钥匙");
        Assert.True(Grid.Find("imgItem").gameObject.activeSelf && Grid.Find("imgBg").gameObject.activeSelf);
        Assert.Same(Resources.Load<ItemInfo>("Items/钥匙").ItemSprite, Grid.Find("imgItem").GetComponent<Image>().sprite);
        MultiLanguageDataMgr.Instance.ChangeLanguage(GameLanguageManager.SupportedLanguage.English);
        grid.ShowItemInfoPanel();
        var panel = World.Find<ItemCollections>().transform.Find("ItemInfoPanel");
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("Key", Txt(panel, "View/txtItem"));
        Assert.Equal("An old key", Txt(panel, "View/Des/txtDes"));
        // A restart replays the saved unlock on UpdateView.
        World.Start(Application.persistentDataPath);
        World.GameScene();
        Assert.True(Grid.Find("imgItem").gameObject.activeSelf);
        Assert.True(Grid.GetComponent<ItemCollectionGrid>().itemCollection.bIsUnlock);
    }

    [Fact]
    public void GetItem_UnknownIgnored_RepeatSavedOnce_NoRowShowsName()
    {
        World.Start();
        World.GameScene();
        AnalyticsService.Events.Clear();
        var cm = World.Resolve<CollectionManager>();
        // The key is sent twice, and the lamp has no grid here. Only one key entry is saved and
        // one unlock event is reported.
        foreach (var m in new[] { "GetItem钥匙", "GetItem钥匙", "GetItem灯" }) cm.AddCollection(m);
        Assert.Equal(new[] { "钥匙" }, World.Resolve<PlayerManager>().gameData.listItemInfoString);
        Assert.Single(AnalyticsService.Events, "解锁道具：钥匙");
        // The lamp gets an asset with a sprite but no language row. The panel falls back to the
        // raw name and an empty description.
        var lamp = GameHost.Asset<ItemInfo>("灯", i => i.ItemSprite = Sprite.Create());
        Resources.Register("Items/灯", lamp);
        var items = World.Find<ItemCollections>();
        items.ShowItemInfoPanel(new ItemCollection("灯"));
        var panel = items.transform.Find("ItemInfoPanel");
        Assert.Equal("灯", Txt(panel, "View/txtItem"));
        Assert.Equal("", Txt(panel, "View/Des/txtDes"));
        Assert.Same(lamp.ItemSprite, panel.Find("View/imgItem").GetComponent<Image>().sprite);
    }

    /// <summary>
    /// Simulates one swipe. The first OnDrag records the start at x 500, and the frames in between
    /// set how long the drag lasts. The second OnDrag moves by dx, and the 30 frames after
    /// OnEndDrag let the page settle.
    /// </summary>
    static void Drag(SelectItemRootManager m, float dx, int frames)
    {
        Input.mousePosition = new Vector3(500, 0, 0);
        m.OnDrag(null);
        World.Frames(frames);
        Input.mousePosition = new Vector3(500 + dx, 0, 0);
        m.OnDrag(null);
        m.OnEndDrag(null);
        World.Frames(30);
    }

    // The swipe manager on the ending gallery's three pages (the item gallery has one).
    [Fact]
    public void Pages_TurnOnQuickDrag_ClampAndSnapBack()
    {
        World.Start();
        World.GameScene();
        var gallery = EndingCollections.Instance.transform;
        gallery.gameObject.SetActive(true);
        World.Frames(1);
        var m = gallery.Find("结局Root").GetComponent<SelectItemRootManager>();
        Transform root = m.transform.GetChild(0).GetChild(0), white = gallery.Find("结局页小点/白点");
        // A quick 100-unit drag left turns one page: the root moves 700 units and the white dot
        // moves 30.
        Drag(m, -100, 10);
        Assert.Equal(-700f, root.localPosition.x, 3);
        Assert.Equal(30f, white.position.x, 3);
        // These reach page three, then drag past the last page and stay put. The 70-frame drag is
        // too slow and the 0.5-unit one too short, so both snap back to -1400.
        Drag(m, -100, 10);
        Drag(m, -100, 10);
        Drag(m, 100, 70);
        Drag(m, 0.5f, 10);
        Assert.Equal(-1400f, root.localPosition.x, 3);
        Assert.Equal(60f, white.position.x, 3);
        // Two drags return to page one, and the third is clamped there.
        Drag(m, 100, 10);
        Drag(m, 100, 10);
        Drag(m, 100, 10);
        Assert.Equal(0f, root.localPosition.x, 3);
        Assert.Equal(0f, white.position.x, 3);
    }
}
