/*
 * Covers small level scripts: LevelManager_1 choosing its opening panel from save data,
 * LevelManager_28 turning on a control once the character passes an x limit, LevelManager_30
 * opening a link, the random panel from ShowTGPanel, and MoveController sliding screens. Each
 * level is built by World.Level inside the game scene. The slide test records every NodeSignal id
 * so that the screen most recently reached can be checked.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Xunit;

public class J24_LevelScriptTests
{
    /// <summary>
    /// Created hidden, so an assertion that finds it active shows the script turned it on.
    /// </summary>
    static GameObject Hid(GameObject l, string n) => GameHost.Hidden(GameHost.Child(l, n));

    /// <summary>
    /// Builds a fresh level on each call, so after saved data changes a second call shows the new
    /// panel choice.
    /// </summary>
    static LevelManager_1 Level1() => World.Level(l =>
    {
        l.AddComponent<Animation>();
        var m = l.AddComponent<LevelManager_1>();
        (m.goCourse, m.goStartGame, m.goCourseConfirm) = (Hid(l, "C"), Hid(l, "S"), Hid(l, "F"));
    }).GetComponent<LevelManager_1>();

    [Fact]
    public void J24_LevelScripts()
    {
        World.Start();
        var gsm = World.GameScene();
        var lm = Level1();
        // With a fresh save folder the course panel is shown and the start panel hidden.
        Assert.True(lm.goCourse.activeSelf && !lm.goStartGame.activeSelf);
        lm.ShowCourseConfirm();
        Assert.True(lm.goCourseConfirm.activeSelf);
        World.Resolve<PlayerManager>().gameData.ReadData();
        Assert.True(Level1().goStartGame.activeSelf);

        var m28 = World.Level(l => l.AddComponent<LevelManager_28>()).GetComponent<LevelManager_28>();
        (m28.Character, m28.TakeBookCtrl) = (new GameObject().transform, GameHost.Hidden(new GameObject()).transform);
        // 106.9 stays off, 107 turns it on, and moving back to 0 leaves it on, so the switch only
        // goes one way.
        foreach (var (x, on) in new[] { (106.9f, false), (107f, true), (0f, true) })
        {
            m28.Character.localPosition = new Vector3(x, 0, 0);
            World.Frames(1);
            Assert.Equal(on, m28.TakeBookCtrl.gameObject.activeSelf);
        }

        var urls = Application.OpenedURLs;
        int n = urls.Count;
        var m30 = new GameObject().AddComponent<LevelManager_30>();
        // An empty link opens nothing; only "u" is added to the recorded list.
        m30.OpenEvaluateLink("");
        m30.OpenEvaluateLink("u");
        Assert.Equal((n + 1, "u"), (urls.Count, urls[n]));

        // Fixed seed; the wide 4 to 16 range out of 40 tries still holds if the random sequence
        // changes.
        Random.InitState(7);
        var cp = GameObject.Find("Panels").transform.Find("CantingPanel").gameObject;
        int c = 0;
        for (int i = 0; i < 40; i++)
        {
            gsm.ShowTGPanel();
            c += cp.activeSelf ? 1 : 0;
            // Hidden after each try, so each count comes from one ShowTGPanel call.
            cp.SetActive(false);
        }
        Assert.InRange(c, 4, 16);
    }

    [Fact]
    public void ScreensSlideByTheAspectDistance()
    {
        World.Start();
        World.GameScene();
        var sig = new List<string>();
        MessageBroker.Default.Receive<NodeController.NodeSignal>().Subscribe(s => sig.Add(s.Id.ID));
        // Screen size is set before the level is built because the slide distance bjz is taken
        // from it; 30 frames let the controller set up.
        MoveController Move(string parent, int w, int h)
        {
            (Screen.width, Screen.height) = (w, h);
            var m = World.Level(l =>
            {
                var c = l.AddComponent<MoveController>();
                (c.gameRoot, c.leftBtn, c.rightBtn) = (GameHost.Child(l, parent + "/G").transform, GameHost.Child(l, "L"), GameHost.Child(l, "R"));
                c.nc = new NodeController[3];
                for (int i = 0; i < 3; i++)
                    (c.nc[i] = GameHost.ClickNode(l, "N" + i).GetComponent<NodeController>()).ID = GameHost.Asset<NCIdHolder>("", a => a.ID = "s" + i);
            }).GetComponent<MoveController>();
            World.Frames(30);
            return m;
        }
        // 0.6 matches 0.625 first.
        foreach (var (w, h, d) in new[] { (2000, 1000, 640f), (1200, 2000, 560f) })
            Assert.Equal(d, Move("P", w, h).bjz);

        // At 1080 by 1920 the distance is 600, and screen i sits at root x = (1 - i) * 600: screen
        // 0 at 600, screen 1 at 0, screen 2 at -600.
        var mc = Move("P", 1080, 1920);
        (float, bool, bool, string) S() => (mc.gameRoot.localPosition.x, mc.leftBtn.activeSelf, mc.rightBtn.activeSelf, sig[^1]);
        Assert.Equal((0f, true, false, "s1"), S());
        mc.MoveBtn(-1);
        mc.MoveBtn(1);
        World.Frames(30);
        mc.MoveBtn(-1);
        // Whatever happens to the press in the middle, the controller ends on screen 0 with only
        // the right button shown.
        Assert.Equal((0, (600f, false, true, "s0")), (mc.nowMoveIndex, S()));
        // A jump to screen 1 leaves right shown; pressing it goes on to screen 2.
        mc.MoveGame(1, 0.1f);
        World.Frames(30);
        mc.MoveBtn(1);
        World.Frames(30);
        Assert.Equal((2, (-600f, true, false, "s2")), (mc.nowMoveIndex, S()));
        // The same screen size under a parent named 30 gives the same 600 distance and an unmoved
        // root.
        mc = Move("30", 1080, 1920);
        Assert.Equal((600f, 0f), (mc.bjz, mc.gameRoot.localPosition.x));
    }
}
