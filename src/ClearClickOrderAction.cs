/*
 * On node completion, empties the linked check's recorded clicks, then marks acting as finished.
 */
using System;
using UnityEngine;

[NodeAttribute(NodeAttribute.NodeType.Action, "07-密码相关/点击顺序/清除点击顺序")]
public class ClearClickOrderAction: NodeCompleteAction
{
    public ClickOrderCheck clickOrderCheck;

    public override void OnComplete()
    {
        clickOrderCheck.Clear();
        FinishActing = true;
    }
}
