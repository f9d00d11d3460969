/*
 * Marks the linked Checkpoint under Key, or unmarks it when Uncheck is set, then finishes at once.
 */
using System;
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "08-其他常用/解锁检查点")]
public class CheckCheckpointAction : NodeCompleteAction
{
    public Checkpoint checkpoint;
    public bool Uncheck;
    public int Key;

    public override void OnComplete()
    {
        if (Uncheck)
        {
            checkpoint.UnCheck(Key);
        }
        else
        {
            checkpoint?.Check(Key);
        }
        FinishActing = true;
    }
}
