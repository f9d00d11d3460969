/*
 * Builds a level prefab for GameManager_22 with five lane markers, five spawn columns and the
 * named child nodes it reads, then plays it by calling the manager's methods and firing trigger
 * messages by hand. Start puts the shared static gm and basket in place and starts the game, so
 * each test calls it first. Drop waits for a spawned book or head under the spawn node, and Hit
 * stands in for physics by sending OnTriggerEnter2D with another object's collider.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;
using static Xunit.Assert;

public class J23_MiniGameTests
{
    /// <summary>
    /// Set again by every Start call; only one test touches them at a time because World turns off
    /// parallel test runs.
    /// </summary>
    static GameManager_22 gm;
    static Transform basket;

    // Level 22 as GameManager_22 looks it up: five lanes before the character, five spawn columns.
    static void Start()
    {
        World.Start();
        World.GameScene();
        gm = World.Level(l =>
        {
            var g = l.AddComponent<GameManager_22>();
            for (int i = 0; i < 5; i++)
            {
                // Lanes sit at local x 0, 100, 200, 300 and 400.
                Child(l, "View/主角/" + i).transform.localPosition = new Vector3(i * 100, 0, 0);
                Child(l, "View/Spawn/" + i);
            }
            // Left hidden so Boom reads false until a head reaches the basket.
            Hidden(Child(l, "View/主角/主角本体/爆炸"));
            Child(l, "View/主角/主角本体/篮子位置", typeof(Collider2D));
            Hidden(Child(l, "View/一排老师头"));
            Child(l, "View/进度", typeof(Text));
            Child(l, "View/倒计时", typeof(Text));
            g.goBook = EngineLoop.MakePrefab(new GameObject("Book", typeof(BookPrefab)));
            g.goHead = EngineLoop.MakePrefab(new GameObject("Head", typeof(HeadPrefab)));
            g.goWin = Hidden(Child(l, "Win"));
            g.goLose = Hidden(Child(l, "Lose"));
        }).GetComponent<GameManager_22>();
        // Read before GameStart; Boom looks for the hidden node beside this basket, so the basket
        // must sit under the character body.
        basket = gm.transBasket;
        gm.GameStart();
    }

    static T Drop<T>() where T : Component
    {
        // Fails the test if nothing of type T appears within 5000 frames; the first match in child
        // order is returned, which may be an object still falling from earlier.
        True(RunUntil(() => Spawn.GetComponentInChildren<T>(), 5000));
        return Spawn.GetComponentInChildren<T>();
    }

    static Transform Spawn => gm.transform.Find("View/Spawn");

    /// <summary>
    /// The second object must carry a Collider2D: the basket gets one at setup, the ground at
    /// creation.
    /// </summary>
    static void Hit(Component c, Component by) => c.SendMessage("OnTriggerEnter2D", by.GetComponent<Collider2D>());

    static bool Boom => basket.parent.Find("爆炸").gameObject.activeSelf;

    [Fact]
    public void J23_Level22MiniGame()
    {
        Start();
        foreach (var count in new[] { "3", "2", "1", "Start" })
        {
            Equal(count, gm.txtCountDown.text);
            // Six transforms are the spawn node plus its five columns, so nothing falls during any
            // countdown step of about 61 frames.
            Equal(6, Spawn.GetComponentsInChildren<Transform>().Length);
            World.Frames(61);
        }
        False(gm.txtCountDown.gameObject.activeSelf);
        for (int i = 0; i < 10; i++)
        {
            var book = Drop<BookPrefab>();
            Equal("Spawn", book.transform.parent.parent.name);
            Hit(book, basket);
        }
        Equal("10/10", gm.txtProgress.text);
        // Ten catches fill the 10/10 progress, after which the spawn node is switched off and no
        // loss is shown.
        False(Spawn.gameObject.activeSelf || gm.goLose.activeSelf);
        True(gm.transManyHeads.gameObject.activeSelf);

        gm.Pause();
        // With the heads row active, these three steps end in the win panel, the character hidden
        // and timeScale back at 1 even though the game was paused.
        for (int i = 0; i < 3; i++) gm.MoveRight();
        True(gm.goWin.activeSelf);
        False(basket.parent.gameObject.activeSelf);
        Equal(1, Time.timeScale);
    }

    [Fact]
    public void DropsLandOrHitAndStepsClamp()
    {
        Start();
        var ground = new GameObject("Ground", typeof(Collider2D)) { tag = "Ground" }.transform;
        var book = Drop<BookPrefab>();
        Hit(book, basket);
        Equal("1/10", gm.txtProgress.text);
        // The next book found is the same instance, so a caught book is reused rather than
        // replaced.
        Same(book, Drop<BookPrefab>());

        // Paused, nothing falls; without the heads row, stepping off an edge only clamps.
        gm.Pause();
        var y = book.transform.localPosition.y;
        for (int i = 0; i < 3; i++) gm.MoveLeft();
        World.Frames(30);
        Equal(y, book.transform.localPosition.y);
        // Three left steps hold the character at lane 0, x = 0, and do not win.
        Equal(0, basket.parent.position.x);
        False(gm.goWin.activeSelf);
        // A second Pause resumes, so drops start again below.
        gm.Pause();

        var head = Drop<HeadPrefab>();
        Hit(head, ground);
        // A head that reaches the ground just goes away without a loss.
        False(head.gameObject.activeSelf || gm.goLose.activeSelf);
        Hit(book, ground);
        // A book that reaches the ground loses without the explosion.
        True(gm.goLose.activeSelf);
        False(Boom);
        Hit(Drop<HeadPrefab>(), basket);
        True(Boom);
    }
}
