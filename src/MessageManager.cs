/*
 * Turns every IMessage published on UniRx's default MessageBroker into a command queued through
 * CommandHandler. When that command runs, ShowMessage looks up a registered handler for the
 * message and reports progress until the handler says it has finished. UI handlers join and leave
 * through AddHandler and DropHandler. Initialize must run before AddHandler because it creates the
 * handler dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public partial class MessageManager : IInitializable
{
    [Inject]
    private CommandHandler _ch;

    /// <summary>
    /// Keys are the compile-time T passed to AddHandler. ShowMessage matches a message to a handler
    /// when the key type implements the message's handler interface.
    /// </summary>
    private Dictionary<Type, IMessageHandler> HandlerDic;

    public void Initialize()
    {
        HandlerDic = new Dictionary<Type, IMessageHandler>();

        MessageBroker.Default.Receive<IMessage>()
            .Subscribe(msg =>
            {
                // FromCoroutine defers the work, so ShowMessage starts only when CommandHandler
                // subscribes. AsUnitObservable drops the message payloads, and the message
                // supplies its own type, title and queue line.
                _ch.ExecuteCommand(Observable.FromCoroutine<IMessage>(n => ShowMessage(n, msg))
                                             .AsUnitObservable(),
                                   msg.GetExecuteType(), msg.GetExecuteTitle(), msg.GetQueueLine());
            });
    }

    public IEnumerator ShowMessage<T>(IObserver<T> observer, T message) where T : IMessage
    {
        // If several registered types implement the interface, the first one in the dictionary's
        // enumeration order is used.
        var handler = HandlerDic.Where(n => n.Key.GetInterfaces().Contains(message.GetHandlerType()))
                                .ToList();
        if (handler.Count == 0)
        {
            // With no matching handler, the command ends in OnError instead of completing.
            observer.OnError(new NullReferenceException("No Message Handler Subscribe"));
            yield break;
        }

        IMessageHandler target = handler.First().Value;
        target.ShowMessage(message);
        // Emits once per frame while the handler is busy. yield return null waits one frame.
        while (!target.IsFinish())
        {
            observer.OnNext(message);
            yield return null;
        }
        // The extra OnNext means even a handler that finishes at once produces one value before
        // completion.
        observer.OnNext(message);
        observer.OnCompleted();
    }

    public void AddHandler<T>(T handler) where T : IMessageHandler
    {
        // A second registration under the same T is ignored, and the first handler stays until it
        // is dropped.
        if (!HandlerDic.ContainsKey(typeof(T)))
        {
            HandlerDic.Add(typeof(T), handler);
        }
    }

    public void DropHandler<T>(T handler) where T : IMessageHandler
    {
        // Removes the handler stored under T only when it is this instance.
        if (HandlerDic.ContainsKey(typeof(T)) && ReferenceEquals(HandlerDic[typeof(T)], handler))
        {
            HandlerDic.Remove(typeof(T));
        }
    }

    /// <summary>
    /// GetHandlerType names the interface a registered handler type must implement to show this
    /// message.
    /// </summary>
    public interface IMessage
    {
        Type GetHandlerType();
        CommandHandler.ExecuteType GetExecuteType();
        string GetExecuteTitle();
        int GetQueueLine();
    }

    public interface IMessageHandler
    {
        bool IsFinish();
        void ShowMessage(IMessage message);
    }

    public class TwoChoiceMessage : IMessage
    {
        public string Message;
        public string ChoiceATitle;
        public Func<bool> ChoiceAAction;
        public string ChoiceBTitle;
        public Func<bool> ChoiceBAction;

        public CommandHandler.ExecuteType ExecuteType;

        public string GetExecuteTitle()
        {
            return "CastTCMsg";
        }

        public CommandHandler.ExecuteType GetExecuteType()
        {
            return ExecuteType;
        }

        public Type GetHandlerType()
        {
            return typeof(ITwoChoiceMessageHandler);
        }

        public int GetQueueLine()
        {
            return -402;
        }
    }

    public class OneChoiceMessage : IMessage
    {
        public string Message;
        public string ChoiceTitle;
        public Func<bool> ChoiceAction;

        public CommandHandler.ExecuteType ExecuteType;

        public string GetExecuteTitle()
        {
            return "CastOCMsg";
        }

        public CommandHandler.ExecuteType GetExecuteType()
        {
            return ExecuteType;
        }

        public Type GetHandlerType()
        {
            return typeof(IOneChoiceMessageHandler);
        }

        public int GetQueueLine()
        {
            return -401;
        }
    }

    public class ImageMessage : IMessage
    {
        public string Message;
        public Sprite sprite;
        public Action ClickAction;
        public CommandHandler.ExecuteType ExecuteType;

        public string GetExecuteTitle()
        {
            return "CastImageMsg";
        }

        public CommandHandler.ExecuteType GetExecuteType()
        {
            return ExecuteType;
        }

        public Type GetHandlerType()
        {
            return typeof(IImageMessageHandler);
        }

        public int GetQueueLine()
        {
            return -403;
        }
    }
}
