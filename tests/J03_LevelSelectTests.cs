/*
 * Tests the level-select page of the game scene. Page() starts a fresh world and stores the
 * manager and its first page in shared static fields, and the helpers read level cells from them
 * by child name. A level counts as greyed when its Image has a material. The first test drives the
 * page with published progress messages; the second rewrites the save data, redraws it, and checks
 * page turning by buttons and by drags.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J03_LevelSelectTests
{
    static SelectLevelRootManager m;
    static Transform p;
    static void Page()
    {
        World.Start();
        World.GameScene();
        m = World.Find<SelectLevelRootManager>();
        p = m.transform.Find("Mask/root/Page1");
    }

    static bool Grey(string n) => p.Find(n).GetComponent<Image>().material != null;
    static bool On(string n) => p.Find(n).gameObject.activeSelf;
    /// <summary>
    /// Page label of the form current/total, found under the manager's parent.
    /// </summary>
    static string Txt => m.transform.parent.Find("翻页/当前页数").GetComponent<Text>().text;

    [Fact]
    public void J3_LevelSelectPage()
    {
        Page();
        Assert.True(!Grey("1") && Grey("2") && Grey("3"));
        foreach (var s in new[] { "Pass1", "UnlockLevel2", "ending1-1" }) MessageBroker.Default.Publish(s);
        Assert.True(On("1/imgPass") && !Grey("2") && On("1/Star/Star1/imgStarCheck"));
    }

    [Fact]
    public void UpdateViewRedrawsFromSaveAndPagesClamp()
    {
        Page();
        var gd = World.Resolve<PlayerManager>().gameData;
        (gd.unlockMaxLevelIndex, gd.passMaxLevelIndex) = (1, 0);
        gd.listEndingString.Add("2-1");
        MessageBroker.Default.Publish("Pass2");
        p.Find("3/Star/Star1/imgStarCheck").gameObject.SetActive(true);
        gd.UpdateView();
        Assert.True(!Grey("2") && Grey("3") && !On("2/imgPass"));
        Assert.True(!On("3/Star/Star1/imgStarCheck") && On("2/Star/Star1/imgStarCheck"));

        foreach (var n in new[] { "Page2", "Page3" })
        {
            GameHost.Child(p.parent.gameObject, n);
            GameHost.Child(m.transform.parent.gameObject, "选关页小点/" + n);
        }
        GameHost.Set(m, "nMaxPageNum", 3);
        m.NextOrPrePage(false);
        Assert.Equal("1/3", Txt);
        for (int i = 0; i < 3; i++) m.NextOrPrePage();
        World.Frames(30);
        // Three next-page calls from page 1 stop at page 3; with page 2 at -650 below, each page
        // is 650 units.
        Assert.Equal(("3/3", -1300f), (Txt, p.parent.localPosition.x));
        Swipe(600, 500, 6);
        Assert.Equal("3/3", Txt);
        Swipe(500, 600, 6);
        Swipe(500, 600, 1);
        World.Frames(30);
        Assert.Equal(("2/3", -650f), (Txt, p.parent.localPosition.x));
    }

    /// <summary>
    /// The handlers get null event data, so the drag reaches the manager only through
    /// Input.mousePosition, set before each OnDrag call.
    /// </summary>
    static void Swipe(float from, float to, int frames)
    {
        Input.mousePosition = new Vector3(from, 0, 0);
        m.OnDrag(null);
        World.Frames(frames);
        Input.mousePosition = new Vector3(to, 0, 0);
        m.OnDrag(null);
        m.OnEndDrag(null);
    }
}
