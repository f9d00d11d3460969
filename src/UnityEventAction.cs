/*
 * On completion, invokes the UnityEvent's listeners, then marks acting as finished.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[NodeAttribute(NodeAttribute.NodeType.Action, "09-其他/挂载事件并触发")]
public class UnityEventAction : NodeCompleteAction
{
    public UnityEvent events;

    public override void OnComplete()
    {
        // Listeners run synchronously before finishing is flagged.
        events.Invoke();
        FinishActing = true;
    }

}
