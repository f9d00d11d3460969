/*
 * Disables the Animator so it stops updating, then finishes at once.
 */
using System;
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "06-动画相关/暂停unity动画")]
public class StopAnimationAction : NodeCompleteAction
{
    public Animator anim;
    public override void OnComplete()
    {
        anim.enabled = false;

        FinishActing = true;
    }
}
