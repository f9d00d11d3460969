/*
 * Registers the node's observable with the CommandHandler as a replacement command under ID while
 * the node is complete. It drops the command when the node becomes incomplete or this component is
 * destroyed.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Zenject;

[Node(NodeAttribute.NodeType.Setup, "03-关联NC的ID替换并触发")]
public class NodeControllerIDReplaceSetup : MonoBehaviour, INodeSetup
{
    [Inject]
    private CommandHandler _ch;

    [Header("拖入IdHolder后自动生成")]
    [Header("根据IsComplete判断是否替换(也就是说运行时不可能进入未完成节点)")]
    public string ID;

    public void Setup(NodeController nc)
    {
        // The initial value is also emitted, so a node that is already complete at setup registers
        // at once.
        this.ObserveEveryValueChanged(n => nc.IsComplete)
            .Where(n => n).Subscribe(n =>
            {
                _ch.AddReplacementCommand(ID, nc.GetObservable());
            });
        Observable.Merge(
            this.ObserveEveryValueChanged(n => nc.IsComplete).Where(n => !n).AsUnitObservable(),
            //离开时恢复(用结束也行)
            this.OnDestroyAsObservable())
            .Subscribe(n => {
                _ch.DropReplacementCommand(ID, nc.GetObservable());
            });
    }
}
