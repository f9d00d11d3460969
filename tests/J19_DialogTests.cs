/*
 * Runs dialog messages published on the UniRx broker through the one-choice and two-choice
 * controllers. Queued messages show one at a time, and a click runs only the chosen action and
 * reports completion. A destroyed duplicate controller leaves the first one working. A message
 * with no controller logs an error, and a FreeAction message arriving while a dialog is open is
 * dropped.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CommandHandler.ExecuteType;
using static MessageManager;

public class J19_DialogTests
{
    /// <summary>
    /// Dialog actions append here. It is static and shared, so each test clears it first.
    /// </summary>
    static List<string> Log = new List<string>();

    /// <summary>
    /// Published under the IMessage type, so subscribers to that base type receive it.
    /// </summary>
    static void Send(IMessage m) => MessageBroker.Default.Publish<IMessage>(m);

    /// <summary>
    /// Clicks directly, then gives two frames for the action and the queue to advance.
    /// </summary>
    static void Click(Button b)
    {
        b.OnPointerClick(new PointerEventData(null));
        World.Frames(2);
    }

    /// <summary>
    /// A dialog whose action logs its text and returns true; it is queued unless another type is
    /// given.
    /// </summary>
    static OneChoiceMessage One(string text, CommandHandler.ExecuteType type = AddToQueue) =>
        new OneChoiceMessage { Message = text, ChoiceTitle = "OK " + text, ChoiceAction = () => { Log.Add(text); return true; }, ExecuteType = type };

    [Fact]
    public void J19_Dialogs()
    {
        World.Start();
        World.GameScene();
        Log.Clear();
        var done = new List<string>();
        MessageBroker.Default.Receive<CommandHandler.CommandCompleteMessage>().Subscribe(m => done.Add(m.CommandTitle));
        var one = World.Find<OneChoiceMessageController>();
        Send(One("A"));
        Send(One("B"));
        World.Frames(1);
        Assert.True(one.gameObject.activeSelf);
        Assert.Equal(("A", "OK A"), (one.MessageText.text, one.ButtonText.text));
        Click(one.Button);
        Assert.Equal(new[] { "A" }, Log);
        // Closing the dialog publishes a completion message titled CastOCMsg.
        Assert.Contains("CastOCMsg", done);
        // The queue moves on to B.
        Assert.Equal(("B", true), (one.MessageText.text, one.gameObject.activeSelf));
        Click(one.Button);
        Assert.Equal(new[] { "A", "B" }, Log);
        Assert.False(one.gameObject.activeSelf);

        // A second dialog of the same kind, once gone, leaves the first one handling.
        var copy = GameHost.SceneContainer.InstantiatePrefab(one.gameObject, one.transform.parent);
        copy.SetActive(true);
        World.Frames(1);
        Object.Destroy(copy);
        World.Frames(1);
        Send(One("C"));
        World.Frames(1);
        Assert.Equal(("C", true), (one.MessageText.text, one.gameObject.activeSelf));
        Click(one.Button);

        var errors = new List<string>();
        Application.logMessageReceived += (c, s, t) => errors.Add(c);
        // No controller handles ImageMessage, so an error naming the missing subscriber is logged.
        Send(new ImageMessage { ExecuteType = AddToQueue });
        World.Frames(2);
        Assert.Contains(errors, e => e.Contains("No Message Handler Subscribe"));
    }

    [Fact]
    public void TwoChoiceRunsTheChosenActionOnly()
    {
        World.Start();
        World.GameScene();
        Log.Clear();
        var two = World.Find<TwoChoiceMessageController>();
        foreach (var pick in new[] { 0, 1 })
        {
            Send(new TwoChoiceMessage { Message = "Q", ChoiceATitle = "Yes", ChoiceAAction = () => { Log.Add("yes"); return true; }, ChoiceBTitle = "No", ChoiceBAction = () => { Log.Add("no"); return true; }, ExecuteType = AddToQueue });
            World.Frames(1);
            Assert.Equal(("Q", "Yes", "No"), (two.MessageText.text, two.Button1Text.text, two.Button2Text.text));
            // Pick 0 clicks button 1 and runs only the A action; pick 1 runs only B.
            Click(pick == 0 ? two.Button1 : two.Button2);
            Assert.False(two.gameObject.activeSelf);
        }
        Assert.Equal(new[] { "yes", "no" }, Log);
    }

    [Fact]
    public void MessageWhileOpenIsDropped()
    {
        World.Start();
        World.GameScene();
        Log.Clear();
        var one = World.Find<OneChoiceMessageController>();
        Send(One("A"));
        World.Frames(1);
        // Sent as FreeAction while A is open, so it neither replaces A nor is queued.
        Send(One("B", FreeAction));
        World.Frames(1);
        Assert.Equal("A", one.MessageText.text);
        Click(one.Button);
        Assert.Equal(new[] { "A" }, Log);
        Assert.False(one.gameObject.activeSelf);
    }
}
