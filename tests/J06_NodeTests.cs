/*
 * Tests how NodeController runs. Each test builds a level in a fresh game scene with a Rec object
 * whose ClickOrderCheck collects the names of nodes whose AddClickOrderAction ran, then clicks or
 * enables nodes and reads that order. Signals subscribes to NodeSignal messages and flattens each
 * into id:type:complete, so the expected lists pin both order and kind. The tests cover parallel
 * and child nodes, how checks pick the complete or incomplete branch, what starts a node, and
 * cancel and error signals.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static NodeController;

public class J06_NodeTests
{
    static NodeController Node(GameObject l, string n, ClickOrderCheck rec = null, float delay = 0)
    {
        var go = GameHost.ClickNode(l, n);
        // rec is a Unity object, so the test uses its bool conversion; delay becomes the action's
        // StartDelay.
        if (rec) { var a = go.AddComponent<AddClickOrderAction>(); a.clickOrderCheck = rec; a.StartDelay = delay; }
        return go.GetComponent<NodeController>();
    }

    static T Get<T>(GameObject l, string n) => l.transform.Find(n).GetComponent<T>();

    static NCIdHolder Id(string id) => GameHost.Asset<NCIdHolder>(id, h => h.ID = id);

    static List<string> Signals()
    {
        var s = new List<string>();
        MessageBroker.Default.Receive<NodeSignal>().Subscribe(x => s.Add($"{x.Id.ID}:{x.SignalType}:{x.IsComplete}"));
        return s;
    }

    static GameObject Level(System.Action<GameObject, ClickOrderCheck> build)
    {
        World.Start();
        World.GameScene();
        return World.Level(l => build(l, GameHost.Child(l, "Rec").AddComponent<ClickOrderCheck>()));
    }

    [Fact]
    public void J6_RunANode()
    {
        var level = Level((l, rec) =>
        {
            var box = Node(l, "Box", rec);
            box.ID = Id("box");
            box.ParallelActingNodes.Add(new ParallelNode { Controller = Node(l, "Side", rec), ActingOnComplete = true });
            box.CompleteChildNodes.Add(Node(l, "Lid", rec));
        });
        var sig = Signals();
        var key = GameHost.Id("j6");
        World.Resolve<SaveHandler>().SetValue(key, 7);
        World.Click(level.transform.Find("Box").gameObject);
        Assert.True(GameHost.RunUntil(() => sig.Count == 2));
        // The parallel node Side records before Box, and the complete child Lid after it.
        Assert.Equal(new[] { "Side", "Box", "Lid" }, Get<ClickOrderCheck>(level, "Rec").CurrentOrder);
        Assert.Equal(new[] { "box:Start:True", "box:Complete:True" }, sig);
        // The value written before the click is still read after a restart on the same folder.
        World.Start(Application.persistentDataPath);
        World.Frames(1);
        Assert.Equal(7, World.Resolve<SaveHandler>().GetValue(key, 0));
    }

    [Fact]
    public void ChecksChooseTheBranch()
    {
        var level = Level((l, rec) =>
        {
            var gate = Node(l, "Gate", rec);
            var ac = gate.gameObject.AddComponent<ActivationCheck>();
            ac.ActiveGo = new List<GameObject> { GameHost.Child(l, "Flag") };
            ac.InactiveGo = new List<GameObject>();
            gate.gameObject.AddComponent<ClickOrderCheck>().CorrectOrder = new List<GameObject>();
            gate.ParallelActingNodes.Add(new ParallelNode { Controller = Node(l, "P1", rec), ActingOnIncomplete = true });
            gate.ParallelActingNodes.Add(new ParallelNode { Controller = Node(l, "P2", rec), ActingOnComplete = true });
            gate.CompleteChildNodes.Add(Node(l, "Yes", rec));
            gate.IncompleteChildNodes.Add(Node(l, "No", rec));
        });
        var gate = Get<NodeController>(level, "Gate");
        gate.NeedAllComplete = true;
        // With NeedAllComplete both checks must pass: Flag is active, and no click has been made
        // against the empty CorrectOrder.
        Assert.True(gate.IsComplete);
        level.transform.Find("Flag").gameObject.SetActive(false);
        Assert.False(gate.IsComplete);
        gate.NeedAllComplete = false;
        // Without it one passing check is enough, so the empty click order alone keeps the gate
        // complete.
        Assert.True(gate.IsComplete);
        gate.GetComponent<ClickOrderCheck>().AddClick(gate.gameObject);
        // One extra click fails the click-order check too, so the click below takes the incomplete
        // branch: P1, which acts on incomplete, then No; Gate's own action is not recorded.
        Assert.False(gate.IsComplete);
        World.Click(gate.gameObject);
        Assert.True(GameHost.RunUntil(() => !gate.IsActing));
        Assert.Equal(new[] { "P1", "No" }, Get<ClickOrderCheck>(level, "Rec").CurrentOrder);
    }

    [Fact]
    public void WhatStartsANode()
    {
        var level = Level((l, rec) =>
        {
            Node(l, "Down", rec).IsNodeDownEvent = true;
            Node(l, "Off", rec).NodeHasClickEvent = false;
            Node(l, "Btn", rec).gameObject.AddComponent<Button>().interactable = false;
            Node(l, "S", rec).CheckOnStart = true;
            var e = Node(l, "E", rec);
            e.CheckOnEnable = true;
            e.gameObject.SetActive(false);
        });
        var rec = Get<ClickOrderCheck>(level, "Rec");
        GameObject Go(string n) => level.transform.Find(n).gameObject;
        // S runs by itself on Start; E runs once it is enabled.
        Assert.True(GameHost.RunUntil(() => rec.CurrentOrder.Count == 1));
        Go("E").SetActive(true);
        Assert.True(GameHost.RunUntil(() => rec.CurrentOrder.Count == 2));
        foreach (var n in new[] { "Down", "Off", "Btn" }) World.Click(Go(n));
        World.Frames(3);
        Go("Down").GetComponent<NodeController>().OnPointerDown(new PointerEventData(null));
        World.Frames(3);
        Go("Btn").GetComponent<Button>().interactable = true;
        World.Click(Go("Btn"));
        World.Frames(3);
        // Off and the non-interactable Btn ignore clicks, and Down ignores a click but runs on
        // OnPointerDown.
        Assert.Equal(new[] { "S", "E", "Down", "Btn" }, rec.CurrentOrder);
    }

    [Fact]
    public void CancelAndErrorSignals()
    {
        var level = Level((l, rec) =>
        {
            Node(l, "Slow", rec, 100).ID = Id("slow");
            // Cut has no ID and no recording action; its execute type cancels the running Slow
            // node.
            Node(l, "Cut").ExecuteType = CommandHandler.ExecuteType.CancelCurrentAndAddToQueueAsFirst;
            var bad = Node(l, "Bad");
            bad.ID = Id("bad");
            // Bad's action gets no ClickOrderCheck; running it ends in an Error signal and leaves
            // the node idle.
            bad.gameObject.AddComponent<AddClickOrderAction>();
        });
        var sig = Signals();
        foreach (var n in new[] { "Slow", "Cut", "Bad" })
        {
            World.Click(level.transform.Find(n).gameObject);
            World.Frames(3);
        }
        Assert.True(GameHost.RunUntil(() => sig.Count == 4));
        Assert.Equal(new[] { "slow:Start:True", "slow:Cancel:True", "bad:Start:True", "bad:Error:True" }, sig);
        Assert.False(Get<NodeController>(level, "Bad").IsActing);
    }
}
