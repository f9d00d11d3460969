/*
 * Tests actions that show or hide objects, and how shown states are remembered, restored and
 * cleared. Wait sleeps 5 ms on each poll so that timed actions get real time to pass. The first
 * test uses a recorder whose ID is temporary and in save slot 3, rebuilds the level to see its
 * state come back, and clears the saved data in two ways. The second runs an ActivationAction once
 * for each FadeType.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;
using static J09_StateCheckTests;
using F = ActivationAction.FadeType;

public class J11_ActivationTests
{
    static bool Wait(Func<bool> done) => RunUntil(() => { Thread.Sleep(5); return done(); }, 400);

    [Fact]
    public void J11_ShowHideAndRememberObjects()
    {
        World.Start();
        var gsm = World.GameScene();
        var id = Id("r");
        id.IsTemp = true;
        id.SaveSlotId = 3;
        // build is kept so that the same level can be built again.
        Action<GameObject> build = l =>
        {
            // R starts hidden, with its pair P hidden and its adverse Q shown; Up and Down test
            // all three together.
            var rec = Hidden(Child(l, "R")).AddComponent<ActivationRecorder>();
            rec.ID = id;
            rec.PairGos = new[] { Hidden(Child(l, "P")) };
            rec.AdverseGos = new[] { Child(l, "Q") };
            ClickNode(l, "Show").AddComponent<ActivationAction>().ActivateGos.Add(rec.gameObject);
            var k = ClickNode(l, "Hide").AddComponent<ActivationWithKeyAction>();
            k.ActiveIds = L<SQLIdHolder>();
            k.DeactiveIds = L(id);
            ClickNode(l, "ClearLevel").AddComponent<ClearLevelSQLData>().SaveSlotId = 3;
            ClickNode(l, "ClearAll").AddComponent<ClearAllSQLData>();
            var temp = ClickNode(l, "Temp");
            var on = temp.AddComponent<TempActiveAction>();
            on.gos = new[] { Hidden(Child(l, "T")) };
            var off = temp.AddComponent<TempDisableAction>();
            off.gos = new[] { Child(l, "U") };
            // Clicking Temp turns T on and U off at once, and both go back after InactiveDelay,
            // which Wait's real-time polling lets pass.
            on.InactiveDelay = off.InactiveDelay = 40;
        };
        var t = World.Level(build).transform;
        bool On(string name) => t.Find(name).gameObject.activeSelf;
        bool Up() => On("R") && On("P") && !On("Q");
        bool Down() => !On("R") && !On("P") && On("Q");
        void Click(string node) { World.Click(t.Find(node).gameObject); World.Frames(5); }

        Click("Show");
        Assert.True(Up());
        // A rebuilt level starts with R down again, and ReSetActivation then restores the recorded
        // shown state.
        t = World.Level(build).transform;
        Assert.True(Down());
        gsm.ReSetActivation();
        Assert.True(Up());
        // Hide switches the recorder off by its ID rather than by its object.
        Click("Hide");
        Assert.True(Down());
        // Each clear node undoes a fresh Show, leaving R and its pair down.
        foreach (var clear in new[] { "ClearLevel", "ClearAll" })
        {
            Click("Show");
            Click(clear);
            Assert.True(Down());
        }

        World.Click(t.Find("Temp").gameObject);
        Assert.True(RunUntil(() => On("T") && !On("U")));
        Assert.True(Wait(() => !On("T") && On("U")));
    }

    static GameObject Faded(GameObject l, string name, float a)
    {
        var go = Child(l, name, typeof(Image), typeof(CanvasGroup), typeof(SpriteRenderer));
        var c = new Color(1, 1, 1, a);
        // Each fade type reads alpha from a different component, so Faded sets the same alpha on
        // the Image, the SpriteRenderer, the CanvasGroup and the child S renderer.
        go.GetComponent<Image>().color = go.GetComponent<SpriteRenderer>().color = c;
        go.GetComponent<CanvasGroup>().alpha = a;
        Child(go, "S", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().color = c;
        return go;
    }

    [Fact]
    public void ActivationAction_FadesEachTypeThenSwitches()
    {
        World.Start();
        World.GameScene();
        foreach (F type in Enum.GetValues(typeof(F)))
        {
            var t = World.Level(l =>
            {
                var a = ClickNode(l, "N").AddComponent<ActivationAction>();
                a.FadeTime = 0.1f;
                a.fadeType = type;
                // In starts hidden at alpha 1, On visible at 0.5, and Out visible at 1. After the
                // fade the test expects 1, 0.5 and 0: In is back at full, On keeps its value, and
                // Out has faded out before it is switched off.
                a.ActivateGos.Add(Hidden(Faded(l, "In", 1)));
                a.ActivateGos.Add(Faded(l, "On", 0.5f));
                a.DeactivateGos.Add(Faded(l, "Out", 1));
            }).transform;
            GameObject Go(string name) => t.Find(name).gameObject;
            // Any type not listed here is read from the child S renderer.
            float Alpha(string name) => type switch
            {
                F.Image => Go(name).GetComponent<Image>().color.a,
                F.CanvasGroup => Go(name).GetComponent<CanvasGroup>().alpha,
                F.Sprite => Go(name).GetComponent<SpriteRenderer>().color.a,
                _ => t.Find(name + "/S").GetComponent<SpriteRenderer>().color.a,
            };
            World.Click(Go("N"));
            Assert.True(RunUntil(() => Go("In").activeSelf));
            // Mid-fade, In is already active but below full alpha, and Out is still active.
            Assert.True(Alpha("In") < 1 && Go("Out").activeSelf);
            Assert.True(Wait(() => !Go("Out").activeSelf));
            World.Frames(10);
            Assert.Equal((1f, 0.5f, 0f), (Alpha("In"), Alpha("On"), Alpha("Out")));
        }
    }
}
