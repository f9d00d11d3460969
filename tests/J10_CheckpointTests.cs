/*
 * Tests Checkpoint key tracking and the actions and setups built on it, reusing Cp and L from J09.
 * A checkpoint publishes ChickpointCompleteAction when it becomes complete, and the tests count
 * those messages. The first test sets and clears one checkpoint through Buy and Undo nodes and
 * checks what is shown and hidden. The second checks that keys survive a restart, and the third
 * walks a StepAction through its steps.
 */
using UniRx;
using UnityEngine;
using Xunit;
using static GameHost;
using static J09_StateCheckTests;

public class J10_CheckpointTests
{
    [Fact]
    public void J10_Checkpoints()
    {
        World.Start();
        var gsm = World.GameScene();
        var cp = Cp(1);
        int published = 0;
        MessageBroker.Default.Receive<Checkpoint.ChickpointCompleteAction>().Subscribe(_ => published++);
        var t = World.Level(l =>
        {
            foreach (var name in new[] { "Buy", "Undo" })
            {
                var a = ClickNode(l, name).AddComponent<CheckCheckpointAction>();
                a.checkpoint = cp;
                a.Key = 1;
                // Undo uses the same checkpoint and key but with Uncheck, so it takes key 1 away
                // again.
                a.Uncheck = name == "Undo";
            }
            var s = Child(l, "S", typeof(NodeController));
            // S runs on queue 1 and is set up to show Done once cp completes.
            s.GetComponent<NodeController>().ExecuteQueueIndex = 1;
            s.AddComponent<CheckpointCompleteSetup>().cp = cp;
            s.AddComponent<ActivationAction>().ActivateGos.Add(Hidden(Child(l, "Done")));
            var r = Hidden(Child(l, "R")).AddComponent<ActivationRecorderWithCheckpoint>();
            r.checkpoint = cp;
            r.PairGos = new GameObject[0];
            r.AdverseGos = new[] { Child(l, "X") };
        }).transform;
        GameObject Go(string name) => t.Find(name).gameObject;
        void Click(string node) { World.Click(Go(node)); World.Frames(5); }

        Click("Buy");
        // ReSetActivation is called after each change so that the recorder's state shows: R on and
        // X off while cp is complete, and the reverse after Undo.
        gsm.ReSetActivation();
        Assert.True(cp.IsComplete && Go("Done").activeSelf && Go("R").activeSelf && !Go("X").activeSelf);
        Click("Undo");
        gsm.ReSetActivation();
        Assert.True(!cp.IsComplete && !Go("R").activeSelf && Go("X").activeSelf);
        Click("Buy");
        // Each Buy completes cp anew, so two completions are published.
        Assert.Equal(2, published);
    }

    [Fact]
    public void Checkpoint_KeysSavedAndCompletionPublishedOnce()
    {
        World.Start();
        var cp = Cp(1, 2);
        int published = 0;
        MessageBroker.Default.Receive<Checkpoint.ChickpointCompleteAction>().Subscribe(_ => published++);
        // Keys 1 and then 2 complete cp; the repeated 1, the extra 3 and the repeated 2 publish
        // nothing more.
        foreach (var key in new[] { 1, 1, 2, 3, 2 }) cp.Check(key);
        Assert.Equal(1, published);
        // Written at once: a restart sees the keys.
        World.Start(Application.persistentDataPath);
        Assert.True(cp.IsComplete);
    }

    [Fact]
    public void StepAction_RunsFirstUnfinishedStepOrAllComplete()
    {
        World.Start();
        World.GameScene();
        var steps = new[] { Cp(1), Cp(1) };
        // Steps A and B each finish with one checkpoint, and All is the node run once every step
        // is finished.
        var step = World.Level(l =>
        {
            var a = ClickNode(l, "Step").AddComponent<StepAction>();
            a.Steps = L<StepAction.Step>();
            foreach (var name in new[] { "A", "B", "All" })
            {
                var n = Child(l, name, typeof(NodeController)).GetComponent<NodeController>();
                n.ID = Asset<NCIdHolder>(name, h => h.ID = name);
                if (name == "All") a.AllCompleteAction = n;
                else a.Steps.Add(new StepAction.Step { Action = n, FinishCheckPoints = L(steps[a.Steps.Count]) });
            }
        }).transform.Find("Step").gameObject;
        var ran = L<string>();
        // Start signals record which node each click launches, by its ID.
        MessageBroker.Default.Receive<NodeController.NodeSignal>().Where(s => s.SignalType == NodeController.NodeSignal.Type.Start).Subscribe(s => ran.Add(s.Id.ID));
        // Click one runs A and then checks its checkpoint, click two runs B, and click three, with
        // both steps finished, runs All.
        for (int i = 0; i < 3; i++)
        {
            World.Click(step);
            World.Frames(5);
            if (i < 2) steps[i].Check(1);
        }
        Assert.Equal(new[] { "A", "B", "All" }, ran);
    }
}
