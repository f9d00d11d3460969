/*
 * Tests click-order puzzles built on ClickOrderCheck, which records clicked objects into
 * CurrentOrder, and on the checks that read it. Add makes a clickable node whose
 * AddClickOrderAction reports to a given check. The first test builds a whole level and drives it
 * by clicks over frames. The second calls AddClick and Check directly to trace how
 * FollowClickOrderCheck and IncludeExcludeClickOrderCheck read the same recorded order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class J08_ClickOrderTests
{
    static GameObject Add(GameObject l, string n, ClickOrderCheck c)
    {
        // The node is created under l, and its action records it into c when it is clicked.
        var go = GameHost.ClickNode(l, n);
        go.AddComponent<AddClickOrderAction>().clickOrderCheck = c;
        return go;
    }

    [Fact]
    public void J8_ClickOrderPuzzle()
    {
        World.Start();
        World.GameScene();
        var level = World.Level(l =>
        {
            var log = GameHost.Child(l, "Log").AddComponent<ClickOrderCheck>();
            var safe = GameHost.ClickNode(l, "Safe");
            var order = safe.AddComponent<ClickOrderCheck>();
            // With MaxCount 3, the clicks C A B C keep only the last three, A B C, which is what
            // the check before Reset expects.
            order.MaxCount = 3;
            order.CorrectOrder = new List<GameObject> { Add(l, "A", order), Add(l, "B", order), Add(l, "C", order) };
            GameHost.ClickNode(l, "Reset").AddComponent<ClearClickOrderAction>().clickOrderCheck = order;
            var nc = safe.GetComponent<NodeController>();
            // Safe branches on its check: a correct order runs Open and a wrong one runs Wrong.
            // Both nodes record themselves into the Log check, so the test can read which branch
            // ran.
            nc.CompleteChildNodes.Add(Add(l, "Open", log).GetComponent<NodeController>());
            nc.IncompleteChildNodes.Add(Add(l, "Wrong", log).GetComponent<NodeController>());
        });
        var order = level.transform.Find("Safe").GetComponent<ClickOrderCheck>();
        // Three frames after each click let the queued actions finish. The first Safe click, with
        // A B C recorded, runs Open; Reset then empties the order, so the later Safe click runs
        // Wrong.
        foreach (var n in new[] { "C", "A", "B", "C", "Safe", "Reset" })
        {
            if (n == "Reset") Assert.Equal(new[] { "A", "B", "C" }, order.CurrentOrder);
            World.Click(level.transform.Find(n).gameObject);
            World.Frames(3);
        }
        Assert.Empty(order.CurrentOrder);
        World.Click(level.transform.Find("Safe").gameObject);
        World.Frames(3);
        Assert.Equal(new[] { "Open", "Wrong" }, level.transform.Find("Log").GetComponent<ClickOrderCheck>().CurrentOrder);
    }

    [Fact]
    public void ChecksReadTheRecordedOrder()
    {
        World.Start();
        var g = "ABCD".Select(c => new GameObject(c.ToString())).ToArray();
        var order = g[0].AddComponent<ClickOrderCheck>();
        order.CorrectOrder = g.Take(3).ToList();
        var follow = g[0].AddComponent<FollowClickOrderCheck>();
        follow.clickOrderCheck = order;
        var inc = g[0].AddComponent<IncludeExcludeClickOrderCheck>();
        inc.clickOrderCheck = order;
        inc.IncludeGos = g.Take(2).ToList();
        inc.ExcludeGos = new List<GameObject> { g[3] };
        // State prints the exact-order, follow and include/exclude results, in that order.
        string State() => $"{order.Check()} {follow.Check()} {inc.Check()}";
        void Click(params int[] i) { foreach (var n in i) order.AddClick(g[n]); }
        // With nothing recorded, the exact order fails but the other two checks pass; after C
        // alone, all three fail.
        Assert.Equal("False True True", State());
        Click(2);
        Assert.Equal("False False False", State());
        order.Clear();
        Click(0, 1);
        Assert.Equal("False True True", State());
        // C is in neither list: only NeedIncludeAll lets a click outside the includes pass.
        Click(2);
        Assert.Equal("True True False", State());
        // A fourth click makes A B C A, which fails all three checks.
        Click(0);
        Assert.Equal("False False False", State());
        // With NeedIncludeAll on, A B C A passes because both includes are present. Clicking D,
        // which is excluded, fails it, and so does an empty order.
        inc.NeedIncludeAll = true;
        Assert.True(inc.Check());
        Click(3);
        Assert.False(inc.Check());
        order.Clear();
        Assert.False(inc.Check());
    }
}
