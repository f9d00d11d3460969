/*
 * Runs commands, each an IObservable<Unit>, through numbered queues in which only the head is
 * subscribed. When the head finishes, fails or is cancelled, it is removed and the next one
 * starts. Queued commands publish a CommandCompleteMessage with their title on completion, and
 * other code waits for that message through the MessageBroker. A title can be mapped to
 * replacement commands that run in place of the given one. Unity error and exception logs are
 * caught and printed together with the most recent command titles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;

public class CommandHandler
{
    /// <summary>
    /// Hooks the Unity log, so every error or exception log line, not only a command failure, is
    /// reported through OnError.
    /// </summary>
    public CommandHandler()
    {
        CommandStack = new Stack<string>();

        ReplaceCommandDic = new Dictionary<string, IObservable<Unit>>();

        ActionQueueDic = new Dictionary<int, CommandQueueProperty>();
        Application.logMessageReceived += HandleException;
    }

    /// <summary>
    /// Queue number to its queue; CreateQueue adds a queue on first use, and negative numbers are
    /// allowed.
    /// </summary>
    Dictionary<int, CommandQueueProperty> ActionQueueDic;

    //记录当前执行的Command栈
    private Stack<string> CommandStack;

    public class CommandQueueProperty
    {
        /// <summary>
        /// Pending commands; index 0 is the one running.
        /// </summary>
        public ReactiveCollection<IObservable<Unit>> ActionQueue;

        //队列中断按钮
        public BoolReactiveProperty Suspend;
        /// <summary>
        /// Holds the subscriptions of started heads; clearing it disposes the running one.
        /// </summary>
        public CompositeDisposable cd;
    }

    /// <summary>
    /// Each queue runs only its head item. It starts on the first add, after each removal while
    /// items remain, and on resume unless the head is still running. Subscriptions go into cd so a
    /// cancel can dispose the running head.
    /// </summary>
    private void CreateQueue(int i)
    {
        if (ActionQueueDic.ContainsKey(i) == false)
        {
            var ActionQueue = new ReactiveCollection<IObservable<Unit>>();
            var Suspend = new BoolReactiveProperty(false);
            var cd = new CompositeDisposable();
            // Last head subscribed; compared on resume so that a head already running is not
            // subscribed a second time.
            IObservable<Unit> head = null;
            // A count of 1 means the queue was empty before this add, so later adds wait their
            // turn.
            ActionQueue.ObserveAdd().Where(_ => Suspend.Value == false && ActionQueue.Count == 1)
                .Subscribe(_ => { (head = ActionQueue[0]).Subscribe().AddTo(cd); });

            // A removal during suspension starts nothing; the resume handler below picks the head
            // up.
            ActionQueue.ObserveRemove().Where(_ => Suspend.Value == false && ActionQueue.Count > 0)
                .Subscribe(_ => { (head = ActionQueue[0]).Subscribe().AddTo(cd); });

            Suspend.Where(a => a == false && ActionQueue.Count > 0 && ActionQueue[0] != head)
                .Subscribe(_ => { (head = ActionQueue[0]).Subscribe().AddTo(cd); });
            ActionQueueDic.Add(i, new CommandQueueProperty()
            {
                ActionQueue = ActionQueue,
                cd = cd,
                Suspend = Suspend
            });
        }
    }

    private void HandleException(string message, string stackTrace, LogType type)
    {
        // Only errors and exceptions are reported. OnError writes with Debug.Log, which this
        // filter ignores, so reporting does not loop back here.
        if (type == LogType.Error || type == LogType.Exception)
        {
            OnError(message + stackTrace);
        }
    }

    private void OnError(string Message, bool FromCommand = false)
    {
        if (FromCommand)
        {
            Message = "ActionTrace:" + GetRecentCommandMessage(5) + "\n" + Message;
        }
        else
        {
            Message = "Exception occurs out of Command.\nActionTrace:" + GetRecentCommandMessage(5) + "\n" + Message;
        }

        Debug.Log(Message);
    }

    /// <summary>
    /// Stack enumeration is newest first, so pushes of Init then LoadABui give "LoadABui &lt;-
    /// Init". Nothing in this class pops titles, so this is a history of starts rather than a list
    /// of running commands.
    /// </summary>
    private string GetRecentCommandMessage(int i)
    {
        if (i > CommandStack.Count)
        {
            i = CommandStack.Count;
        }

        return string.Join(" <- ", CommandStack.Take(i));
    }

    public void ExecuteCommandInFreeQueue(IObservable<Unit> observable, ExecuteType executeType,
        string CommandTitle)
    {
        // Reuses the first queue the dictionary yields that is empty and not suspended, which can
        // be any number, including -5. Otherwise it opens a queue above the highest key. Example:
        // keys -5, 0 and 1 all busy give 2; no queues at all give 0.
        var QueueLine = ActionQueueDic.Any(n=>n.Value.ActionQueue.Count == 0 && n.Value.Suspend.Value == false)
            ? ActionQueueDic.First(n => n.Value.ActionQueue.Count == 0 && n.Value.Suspend.Value == false).Key
            : ActionQueueDic.Keys.DefaultIfEmpty(-1).Max() + 1;
        ExecuteCommand(observable, executeType, CommandTitle, QueueLine);
    }

    private Dictionary<string, IObservable<Unit>> ReplaceCommandDic;

    /// <summary>
    /// A second command for the same title is zipped with the first, so both are subscribed
    /// together when the title runs.
    /// </summary>
    public void AddReplacementCommand(string ID, IObservable<Unit> observable)
    {
        if (ReplaceCommandDic.ContainsKey(ID) == false)
        {
            ReplaceCommandDic.Add(ID, observable);
        }
        else
        {
            ReplaceCommandDic[ID] = new[] {ReplaceCommandDic[ID], observable}.Zip().AsUnitObservable();
        }
    }

    /// <summary>
    /// Removes every command combined under the ID at once.
    /// </summary>
    public void DropReplacementCommand(string ID, IObservable<Unit> observable)
    {
        if (ReplaceCommandDic.ContainsKey(ID) == true)
        {
            ReplaceCommandDic.Remove(ID);
        }
    }

    public void ExecuteCommand(IObservable<Unit> observable, ExecuteType executeType, string CommandTitle,
        int QueueLine = 0)
    {
        // The replacement is swapped in before the wrappers below, so it gets the same logging and
        // queue bookkeeping as the command it replaces.
        if (ReplaceCommandDic.ContainsKey(CommandTitle) == true)
        {
            observable = ReplaceCommandDic[CommandTitle];
        }

        // The title goes on the stack when the command starts, not when it is queued, and errors
        // are logged with the recent titles.
        observable = observable.DoOnError(e => { OnError(e.ToString(), true); }).DoOnSubscribe(() =>
        {
            Debug.LogWarning(CommandTitle + "Start -> QueueLine: " + QueueLine);
            CommandStack.Push(CommandTitle);
        }).DoOnCompleted(() => { Debug.LogWarning(CommandTitle + "End"); });


        //若为阻塞式指令，则等待所有队列清空后才执行后续队列。
        if (executeType == ExecuteType.WaitForAllActionDone)
        {
            // Polls every frame until all queues are empty, then subscribes; completion is published
            // when the command itself completes.
            Observable.EveryUpdate()
                .Where(_ =>
                    ActionQueueDic.Values.All(n =>
                        n.ActionQueue.Count == 0))
                .Take(1).Subscribe(_ => { observable.DoOnCompleted(() =>
                {
                    // The command is added to no queue, so queued commands submitted while it
                    // waits or runs start as usual.
                    MessageBroker.Default.Publish(new CommandCompleteMessage()
                    {
                        CommandTitle = CommandTitle
                    });
                }).Subscribe(); });
        }
        else
        {
            if (executeType == ExecuteType.FreeAction)
            {
                //自由执行主队列是0队列
                QueueLine = 0;
            }

            // FreeAction still creates queue 0 here, although it never adds to it.
            CreateQueue(QueueLine);
            var ActionQueue = this.ActionQueueDic[QueueLine].ActionQueue;
            var Suspend = this.ActionQueueDic[QueueLine].Suspend;
            var cd = this.ActionQueueDic[QueueLine].cd;

            //如果是队列式执行，则无法订阅结束和取消事件，需要特殊处理。 FreeAction类型不会被加入队列
            if (executeType != ExecuteType.FreeAction)
            {
                // The lambdas read observable after this reassignment, so Remove gets the wrapped
                // instance that is added below. Removal comes first, so the next head is already
                // subscribed when the completion message goes out.
                observable = observable.DoOnCompleted(() =>
                {
                    ActionQueue.Remove(observable);
                    MessageBroker.Default.Publish(new CommandCompleteMessage()
                    {
                        CommandTitle = CommandTitle
                    });
                }).DoOnCancel(() => { ActionQueue.Remove(observable); }).DoOnError(_ => { ActionQueue.Remove(observable); });
            }

            switch (executeType)
            {
                case ExecuteType.DontExecuteWhenActionExist:
                    // The command is dropped with no message when anything is queued, including a
                    // suspended head.
                    if (ActionQueue.Count == 0)
                    {
                        ActionQueue.Add(observable);
                    }

                    break;

                case ExecuteType.AddToQueue:
                    ActionQueue.Add(observable);
                    break;

                case ExecuteType.AddToQueueAsFirst:

                    if (ActionQueue.Count > 0)
                    {
                        // Index 1 places the command right behind the running head, so [A, B]
                        // becomes [A, X, B]. The add does not start it because the count is above
                        // 1.
                        ActionQueue.Insert(1, observable);
                    }
                    else
                    {
                        ActionQueue.Add(observable);
                    }

                    break;

                case ExecuteType.CancelCurrentAndAddToQueueAsFirst:
                    // Trace: cd.Clear disposes the running head, and its cancel hook removes it
                    // while the queue is suspended, so no next head starts. X goes to index 0, and
                    // the resume sees a head other than the last one subscribed and starts X. The
                    // resume also lifts any earlier Suspend on this queue.
                    Suspend.Value = true;
                    cd.Clear();
                    if (ActionQueue.Count > 0)
                    {
                        ActionQueue.Insert(0, observable);
                    }
                    else
                    {
                        ActionQueue.Add(observable);
                    }

                    Suspend.Value = false;

                    break;
                case ExecuteType.FreeAction:
                    // Subscribed directly, with no queue entry and no CommandCompleteMessage.
                    observable.Subscribe();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Stops further heads from starting on this queue; the running head keeps going.
    /// </summary>
    public void Suspend(int QueueLine = 0)
    {
        CreateQueue(QueueLine);
        ActionQueueDic[QueueLine].Suspend.Value = true;
    }

    /// <summary>
    /// Starts the current head when it differs from the last one subscribed.
    /// </summary>
    public void Resume(int QueueLine = 0)
    {
        CreateQueue(QueueLine);
        this.ActionQueueDic[QueueLine].Suspend.Value = false;
    }

    /// <summary>
    /// Carries the title of a finished queued or blocking command.
    /// </summary>
    public class CommandCompleteMessage
    {
        public string CommandTitle;
    }

    /// <summary>
    /// Chooses the path taken in ExecuteCommand; FreeAction and WaitForAllActionDone bypass the
    /// queues.
    /// </summary>
    public enum ExecuteType
    {
        DontExecuteWhenActionExist,
        AddToQueue,
        AddToQueueAsFirst,
        CancelCurrentAndAddToQueueAsFirst,
        FreeAction,
        WaitForAllActionDone
    }
}
