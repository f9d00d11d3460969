/*
 * Shows a talk through the ITalkManager and finishes only after its task completes. Callback's
 * observable is passed along, or null when Callback is unset.
 */
using System;
using UniRx;
using UniRx.Async;
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "08-其他常用/显示对话")]
public class ShowTalkAction : NodeCompleteAction
{
    [Zenject.Inject] ITalkManager _tm;
    public TalkInfoBase talk;
    public NodeController Callback;

    public override async void OnComplete()
    {
        await _tm.ShowTalk(talk, Callback ? Callback.GetObservable() : null);
        FinishActing = true;
    }
}
