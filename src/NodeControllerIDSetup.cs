/*
 * Re-runs a node's check when the node with NodeId publishes a signal from an enabled branch with
 * a listed type.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using Zenject;

[Node(NodeAttribute.NodeType.Setup, "02-关联NC的ID触发")]
public class NodeControllerIDSetup : MonoBehaviour, INodeSetup
{
    public NCIdHolder NodeId;
    public bool OnComplete;
    public bool OnIncomplete;

    public List<NodeController.NodeSignal.Type> FiredType;

    public void Setup(NodeController nc)
    {
        MessageBroker.Default.Receive<NodeController.NodeSignal>()
            .Where(n => n.Id == NodeId)
            .Where(n => n.IsComplete ? OnComplete : OnIncomplete)
            .Where(n => FiredType.Contains(n.SignalType))
            .Subscribe(n => nc.CheckCompletion())
            .AddTo(this);
    }
}
