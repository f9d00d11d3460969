/*
 * Tests the condition checks that a NodeController consults when it reports its Complete signal.
 * Cp builds a Checkpoint asset with a fresh ID and the given needed keys, and L builds lists; J10
 * and J11 import both statically. Run clicks a node and waits for its Complete signal, returning
 * that signal's IsComplete. The main test makes every condition hold, then breaks each one alone,
 * expects false, and restores it before moving on.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameHost;
using Signal = NodeController.NodeSignal;

public class J09_StateCheckTests
{
    public static Checkpoint Cp(params int[] keys) =>
        Asset<Checkpoint>("cp", c => { c.ID = Id(Guid.NewGuid().ToString()); c.NeedKeys = L(keys); });

    public static List<T> L<T>(params T[] items) => new List<T>(items);

    // Clicks a node that has an ID; the branch its Complete signal reports.
    static bool Run(GameObject node)
    {
        bool? branch = null;
        // The subscription is disposed when the using block ends, so signals from later clicks
        // don't write into branch.
        using (MessageBroker.Default.Receive<Signal>().Where(s => s.SignalType == Signal.Type.Complete).Subscribe(s => branch = s.IsComplete))
        {
            World.Click(node);
            // RunUntil must succeed; otherwise branch would still be null and reading Value would
            // throw.
            Assert.True(RunUntil(() => branch != null));
        }
        return branch.Value;
    }

    [Fact]
    public void J9_StateChecks()
    {
        World.Start();
        World.GameScene();
        // cp needs key 1 and gets it now, so its check starts satisfied. other also needs key 1
        // but stays unchecked.
        var cp = Cp(1);
        cp.Check(1);
        var other = Cp(1);
        var sprite = Sprite.Create();
        var t = World.Level(l =>
        {
            var n = ClickNode(l, "N");
            n.GetComponent<NodeController>().NeedAllComplete = true;
            n.GetComponent<NodeController>().ID = Asset<NCIdHolder>("N", h => h.ID = "N");
            var ac = n.AddComponent<ActivationCheck>();
            ac.ActiveGo = L(Child(l, "A"));
            // B starts hidden, as InactiveGo expects.
            ac.InactiveGo = L(Hidden(Child(l, "B")));
            n.AddComponent<CheckpointCheck>().checkpoints = L<Condition>(cp);
            var x = Child(l, "X", typeof(NodeController));
            x.AddComponent<CheckpointCheck>().checkpoints = L<Condition>(other);
            // The exclude check holds while X's own check fails, that is, while other stays
            // unchecked; checking other breaks it.
            n.AddComponent<ExcludeConditionCheck>().Controllers = L(x.GetComponent<NodeController>());
            var sc = n.AddComponent<SpriteCheck>();
            sc.image = Child(l, "I", typeof(Image)).GetComponent<Image>();
            sc.image.sprite = sc.CorrectSprite = sprite;
            var tc = n.AddComponent<TextCheck>();
            tc.text = Child(l, "T", typeof(Text)).GetComponent<Text>();
            // The text must match exactly: the failing case only adds a trailing space.
            tc.text.text = tc.CorrectText = "42";
        }).transform;
        GameObject Go(string name) => t.Find(name).gameObject;
        Assert.True(Run(Go("N")));
        // Each setter puts one condition into its failing state with false and back with true, so
        // in each pass only that condition fails.
        foreach (var set in new Action<bool>[]
        {
            ok => Go("B").SetActive(!ok),
            ok => { if (ok) cp.Check(1); else cp.UnCheck(1); },
            ok => { if (ok) other.UnCheck(1); else other.Check(1); },
            ok => Go("I").GetComponent<Image>().sprite = ok ? sprite : null,
            ok => Go("T").GetComponent<Text>().text = ok ? "42" : "42 ",
        })
        {
            set(false);
            Assert.False(Run(Go("N")));
            set(true);
        }
        Assert.True(Run(Go("N")));
    }

    [Fact]
    public void Checks_FlagAndFallbacks()
    {
        World.Start();
        var go = new GameObject();
        var cc = go.AddComponent<CheckpointCheck>();
        // Cp() needs no keys and Cp(1) has no key checked, so the pair fails. Setting 检测未完成 makes
        // it pass; removing Cp(1), which leaves only the keyless checkpoint, makes it fail again.
        cc.checkpoints = L<Condition>(Cp(), Cp(1));
        Assert.False(cc.Check());
        cc.检测未完成 = true;
        Assert.True(cc.Check());
        cc.checkpoints.RemoveAt(1);
        Assert.False(cc.Check());

        // An Image or Text wins over the renderer or TMP text.
        var sc = go.AddComponent<SpriteCheck>();
        sc.spriteRenderer = go.AddComponent<SpriteRenderer>();
        sc.spriteRenderer.sprite = sc.CorrectSprite = Sprite.Create();
        var tc = go.AddComponent<TextCheck>();
        tc.tmpText = go.AddComponent<TMP_Text>();
        tc.tmpText.text = tc.CorrectText = "Ab";
        Assert.True(sc.Check() && tc.Check());
        sc.image = go.AddComponent<Image>();
        tc.text = go.AddComponent<Text>();
        // The new Image and Text hold no matching value, so both checks now fail.
        Assert.False(sc.Check() || tc.Check());
    }
}
