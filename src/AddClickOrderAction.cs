/*
 * Registers this node's own GameObject as a click with the linked ClickOrderCheck, then finishes
 * at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Node(NodeAttribute.NodeType.Action, "07-密码相关/点击顺序/添加点击顺序")]
public class AddClickOrderAction : NodeCompleteAction
{
    public ClickOrderCheck clickOrderCheck;

    public override void OnComplete()
    {
        clickOrderCheck.AddClick(gameObject);
        
        FinishActing = true;
    }
}
