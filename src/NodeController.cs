/*
 * Runs one node in a graph of nodes. Awake gathers the completion checks, complete actions and
 * setups on the same GameObject, and CheckCompletion submits the resulting observable to the
 * injected CommandHandler. IsComplete combines the checks with All or Any. GetObservable then
 * picks the complete or incomplete branch. That branch runs its flagged parallel nodes, and on the
 * complete branch the complete actions too, then its child nodes. Each of those nodes picks a
 * branch from its own state. Each branch toggles IsActing and publishes NodeSignal messages so
 * other nodes can react. Clicks or pointer-down can also start the check.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Zenject;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class NodeController : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    /// <summary>
    /// Passed with ExecuteType and the command key to the CommandHandler on every CheckCompletion.
    /// </summary>
    public int ExecuteQueueIndex = 0;
    public CommandHandler.ExecuteType ExecuteType;

    /// <summary>
    /// A sibling controller that runs alongside this node, on whichever of this node's branches its
    /// flags select.
    /// </summary>
    [Serializable]
    public class ParallelNode
    {
        public NodeController Controller;
        /// <summary>
        /// 该平行节点是否在完成时运行
        /// </summary>
        public bool ActingOnComplete;
        /// <summary>
        /// 该平行节点是否在未完成时运行
        /// </summary>
        public bool ActingOnIncomplete;
    }
    
    public List<GameObject> ChildNodes = new List<GameObject>();
    public List<ParallelNode> ParallelActingNodes = new List<ParallelNode>();

    /// <summary>
    /// Run after the parallel nodes and complete actions finish, when this node is complete. Awake
    /// removes nulls and duplicates.
    /// </summary>
    public List<NodeController> CompleteChildNodes = new List<NodeController>();
    public List<NodeController> IncompleteChildNodes = new List<NodeController>();
    /// <summary>
    /// When false, pointer events do nothing. When true, IsNodeDownEvent chooses whether
    /// pointer-down or click triggers the check.
    /// </summary>
    public bool NodeHasClickEvent = false;
    public bool IsNodeDownEvent = false;

    /// <summary>
    /// 需要全部完成才为完成状态
    /// </summary>
    public bool NeedAllComplete;
    /// <summary>
    /// 节点完成状态发生变化的时候发送信号
    /// </summary>
    [Serializable]
    public class NodeSignal
    {
        public enum Type
        {
            Start,
            Complete,
            Cancel,
            Error
        }
        public NCIdHolder Id;
        /// <summary>
        /// Tells which branch sent the signal. NodeControllerIDSetup filters on it together with Id
        /// and SignalType.
        /// </summary>
        public bool IsComplete;
        public Type SignalType;
    }

    /// <summary>
    /// OnEnable runs before Start, so with both set the first activation checks twice.
    /// </summary>
    public bool CheckOnStart = false, CheckOnEnable = false;

    /// <summary>
    /// Optional. When it is null no signals are published, and the command is keyed as "NA-" plus
    /// the object name.
    /// </summary>
    public NCIdHolder ID;
    /// <summary>
    /// True from subscription until the branch completes, cancels or errors. UseItemCheck reads it
    /// right after CheckCompletion.
    /// </summary>
    [NonSerialized]
    public bool IsActing = false;
    [Inject]
    private CommandHandler _ch;
    [Inject]
    private SaveHandler _sh;

    /// <summary>
    /// Filled once in Awake, so checks or actions added later are not picked up.
    /// </summary>
    private List<Func<bool>> NodeCompletionChecks = new List<Func<bool>>();
    private List<IObservable<Unit>> CompleteActions = new List<IObservable<Unit>>();

    public bool PlayDefaultAudioEff;

    void Awake()
    {
        PlayDefaultAudioEff = true;
        // Unity's null check drops missing controllers here, so later LINQ calls need no null
        // checks.
        ParallelActingNodes = ParallelActingNodes.Where(n => n.Controller).ToList();
        CompleteChildNodes = CompleteChildNodes.Where(n => n).Distinct().ToList();
        IncompleteChildNodes = IncompleteChildNodes.Where(n => n).Distinct().ToList();

        foreach (var n in gameObject.GetComponents<INodeCompletionCheck>())
        {
            NodeCompletionChecks.Add(n.Check);
        }
        foreach (var n in gameObject.GetComponents<NodeCompleteAction>())
        {
            CompleteActions.Add(n.GetObservable());
        }
        // Setups run after the checks and actions are collected, so a check they trigger sees the
        // full lists.
        foreach(var n in gameObject.GetComponents<INodeSetup>())
        {
            n.Setup(this);
        }

        // ObserveEveryValueChanged polls each frame, and Skip(1) drops its initial value so only
        // real changes are logged.
        this.ObserveEveryValueChanged(a => a.IsActing).Skip(1).Subscribe(a =>
        {
            if (a) print(name + "节点开始运行");
            else print(name + "节点结束运行");
        });
    }

    void Start()
    {
        if (CheckOnStart) CheckCompletion();
    }

    void OnEnable()
    {
        if (CheckOnEnable) CheckCompletion();
    }

    public bool IsComplete
    {
        get
        {
            // With no checks the node always takes the complete branch.
            if (NodeCompletionChecks.Count == 0)
            {
                return true;
            }

            if (NeedAllComplete)
            {
                // For example, checks false,true give false here and true in the Any branch.
                return NodeCompletionChecks.All(n => n());
            }
            else
            {
                return NodeCompletionChecks.Any(n => n());
            }
        }
    }
    /// <summary>
    /// 执行检测完成逻辑
    /// </summary>
    public void CheckCompletion()
    {
        // Save changes are applied to the database when the command completes or is cancelled.
        _ch.ExecuteCommand(GetObservable()
            .DoOnCancel(() => { _sh.ApplyChangesToDatabase(); })
            .DoOnCompleted(() => { _sh.ApplyChangesToDatabase(); }),
            ExecuteType, ID ? ID.ID : "NA-" + name, ExecuteQueueIndex);
    }

    public IObservable<Unit> GetObservable()
    {
        // IsComplete is evaluated when the observable is built, not when it is subscribed.
        if (IsComplete)
        {
            return OnComplete();
        }
        else
        {
            return OnIncomplete();
        }
    }

    /// <summary>
    /// 完成状态的执行
    /// </summary>
    private IObservable<Unit> OnComplete()
    {
        // Parallel nodes and complete actions run together. SelectMany starts the child nodes only
        // after all of them finish.
        return Observable.WhenAll(ParallelActingNodes.Where(n => n.ActingOnComplete)
            .Select(n=> n.Controller.IsComplete ? n.Controller.OnComplete() : n.Controller.OnIncomplete()).Union(CompleteActions))
            .SelectMany(Observable.WhenAll(CompleteChildNodes.Select(n => n.IsComplete ? n.OnComplete() : n.OnIncomplete())))
            .DoOnSubscribe(() => {
                // Start is published on subscription, so listeners see it when the command
                // actually begins.
                IsActing = true;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = true, SignalType = NodeSignal.Type.Start });
            })
            .DoOnCancel(() => {
                IsActing = false;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = true, SignalType = NodeSignal.Type.Cancel });
            })
            .DoOnCompleted(() => {
                IsActing = false;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = true, SignalType = NodeSignal.Type.Complete });
            })
            .DoOnError(e => {
                IsActing = false;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = true, SignalType = NodeSignal.Type.Error });
            });
    }

    /// <summary>
    /// 未完成状态的执行
    /// </summary>
    private IObservable<Unit> OnIncomplete()
    {
        // This branch runs no complete actions, only the parallel nodes flagged for it, then
        // IncompleteChildNodes.
        return Observable.WhenAll(ParallelActingNodes.Where(n => n.ActingOnIncomplete)
            .Select(n => n.Controller.IsComplete ? n.Controller.OnComplete() : n.Controller.OnIncomplete()))
            .SelectMany(Observable.WhenAll(IncompleteChildNodes.Select(n => n.IsComplete ? n.OnComplete() : n.OnIncomplete())))
            .DoOnSubscribe(() => {
                IsActing = true;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = false, SignalType = NodeSignal.Type.Start });
            })
            .DoOnCancel(() => {
                IsActing = false;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = false, SignalType = NodeSignal.Type.Cancel });
            })
            .DoOnCompleted(() => {
                IsActing = false;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = false, SignalType = NodeSignal.Type.Complete });
            })
            .DoOnError(e => {
                IsActing = false;
                if (ID) MessageBroker.Default.Publish(new NodeSignal() { Id = ID, IsComplete = false, SignalType = NodeSignal.Type.Error });
            });
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (NodeHasClickEvent)
        {
            if (IsNodeDownEvent) return;
            // The click sound plays even when a non-interactable Button then blocks the check.
            if (PlayDefaultAudioEff) SoundManager.Instance.PlaySoundEffect(AudioTypeDefault.Audio_Click);
            if (GetComponent<Button>() && !GetComponent<Button>().IsInteractable()) return;
            CheckCompletion();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (NodeHasClickEvent)
        {
            if (!IsNodeDownEvent) return;
            if (PlayDefaultAudioEff) SoundManager.Instance.PlaySoundEffect(AudioTypeDefault.Audio_Click);
            if (GetComponent<Button>() && !GetComponent<Button>().IsInteractable()) return;
            CheckCompletion();
        }
    }
}
