/*
 * Drives CommandHandler through its queue modes with hand-held subjects: each command is a Subject
 * wrapped so that being subscribed logs its title and being cancelled logs its title plus x. The
 * tests compare that log with expected orders, along with the titles of CommandCompleteMessage
 * collected into done. Begin must run first: it starts the world, advances five frames, resolves
 * the handler and subscribes to completion messages. A command ends only when the test calls
 * OnCompleted on the subject that Run returned, which is how a test holds a queue head in place.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UniRx;
using UnityEngine;
using Xunit;
using static CommandHandler.ExecuteType;

public class J07_CommandQueueTests
{
    /// <summary>
    /// log records starts and cancels in the order they happen, and done records completion titles.
    /// xUnit builds a new instance for each test, so both start empty.
    /// </summary>
    readonly List<string> log = new List<string>(), done = new List<string>();
    CommandHandler ch;

    void Begin()
    {
        World.Start();
        World.Frames(5);
        ch = World.Resolve<CommandHandler>();
        // Titles arrive here in publish order, so done shows which commands finished rather than
        // which started.
        MessageBroker.Default.Receive<CommandHandler.CommandCompleteMessage>().Subscribe(m => done.Add(m.CommandTitle));
    }

    /// <summary>
    /// DoOnSubscribe marks when the handler actually starts the command, not when it is handed
    /// over, so a queued command shows in the log only after the one ahead of it ends.
    /// </summary>
    IObservable<Unit> Cmd(string title, Subject<Unit> s) => s.DoOnSubscribe(() => log.Add(title)).DoOnCancel(() => log.Add(title + "x"));

    Subject<Unit> Run(string title, CommandHandler.ExecuteType type, int queue = 0)
    {
        var s = new Subject<Unit>();
        // queue defaults to 0, so commands given no index share one queue.
        ch.ExecuteCommand(Cmd(title, s), type, title, queue);
        return s;
    }

    string Log => string.Join(" ", log);

    [Fact]
    public void J7_CommandQueues()
    {
        Begin();
        var a = Run("A", AddToQueue);
        Run("B", AddToQueue);
        Assert.Equal("A", Log);
        // Completing A publishes A's completion and starts B, the next command in queue 0.
        a.OnCompleted();
        Assert.Equal("A B", Log);
        Assert.Equal(new[] { "A" }, done);
        // C's subject completes before anything subscribes, so when Resume(1) starts it, it logs C
        // and finishes at once.
        ch.Suspend(1);
        Run("C", AddToQueue, 1).OnCompleted();
        Assert.Equal("A B", Log);
        ch.Resume(1);
        Assert.Equal("A B C", Log);
        // A head still running when its queue resumes is not started again.
        Run("D", AddToQueue, 1);
        ch.Suspend(1);
        ch.Resume(1);
        Assert.Equal("A B C D", Log);
    }

    [Fact]
    public void QueuedTypes()
    {
        Begin();
        var a = Run("A", AddToQueue);
        // X is dropped, not queued, because A is running, and it never appears in the log.
        Run("X", DontExecuteWhenActionExist);
        var b = Run("B", AddToQueue);
        // C goes ahead of B, so completing A starts C.
        Run("C", AddToQueueAsFirst);
        a.OnCompleted();
        Assert.Equal("A C", Log);
        // D cancels the running C (logged as Cx), runs at the front and finishes at once, which
        // lets B start; C was cancelled, so it never reaches done.
        Run("D", CancelCurrentAndAddToQueueAsFirst).OnCompleted();
        Assert.Equal("A C Cx D B", Log);
        b.OnCompleted();
        // Y is not blocked because B's completion leaves nothing running.
        Run("Y", DontExecuteWhenActionExist);
        Assert.Equal("A C Cx D B Y", Log);
        Assert.Equal("A D B", string.Join(" ", done));
    }

    [Fact]
    public void FreeAndWaitingTypes()
    {
        Begin();
        var a = Run("A", AddToQueue);
        // Queue 9 is suspended, yet F still starts there, and Q starts while A runs.
        ch.Suspend(9);
        var q = new Subject<Unit>();
        ch.ExecuteCommandInFreeQueue(Cmd("Q", q), AddToQueue, "Q");
        Run("F", FreeAction, 9).OnCompleted();
        // W starts only after A and Q have both completed and more frames have passed.
        var w = Run("W", WaitForAllActionDone);
        World.Frames(3);
        Assert.Equal("A Q F", Log);
        a.OnCompleted();
        q.OnCompleted();
        World.Frames(2);
        Assert.Equal("A Q F W", Log);
        // W's completion is published when W completes, not when it starts.
        Assert.Equal("A Q", string.Join(" ", done));
        w.OnCompleted();
        Assert.Equal("A Q W", string.Join(" ", done));
    }

    [Fact]
    public void ReplacementsAndErrorTrace()
    {
        Begin();
        ch.AddReplacementCommand("T", Cmd("R1", new Subject<Unit>()));
        ch.AddReplacementCommand("T", Cmd("R2", new Subject<Unit>()));
        Run("T", FreeAction);
        ch.DropReplacementCommand("T", null);
        Run("T", FreeAction);
        // Across the two runs, the expected log has both replacements registered for T before the
        // original T.
        Assert.Equal("R1 R2 T", Log);
        var lines = new List<string>();
        // Captures every message Unity logs from here on, including the trace for the failing
        // command.
        Application.logMessageReceived += (m, _, _) => lines.Add(m);
        // Timer with a zero delay raises the error on a later tick, so two frames are advanced
        // before the check. The expected trace names E and then the two earlier T runs.
        ch.ExecuteCommand(Observable.Timer(TimeSpan.Zero).Select<long, Unit>(_ => throw new Exception("boom")), FreeAction, "E");
        World.Frames(2);
        Assert.Contains(lines, l => l.StartsWith("ActionTrace:E <- T <- T") && l.Contains("boom"));
    }
}
