/*
 * Re-runs a node's completion check each time the configured checkpoint publishes its completion
 * message while this object is active.
 */
using UnityEngine;
using UniRx;

[Node(NodeAttribute.NodeType.Setup, "01-检测点完成时触发")]
public class CheckpointCompleteSetup : MonoBehaviour, INodeSetup
{
    [Header("需注意NodeController的运行方式")]
    public Checkpoint cp;

    public void Setup(NodeController nc)
    {
        MessageBroker.Default.Receive<Checkpoint.ChickpointCompleteAction>()
            .Where(n => n.cp == cp && gameObject.activeSelf)
            .Subscribe(n =>
            {
                nc.CheckCompletion();
            }).AddTo(this);
    }
}
