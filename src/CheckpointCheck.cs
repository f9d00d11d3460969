/*
 * Passes when every condition is complete, or, with 检测未完成 set, when at least one is not; an empty
 * list passes the first way and fails the second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Node(NodeAttribute.NodeType.Check, "02-条件检测")]
public class CheckpointCheck : MonoBehaviour, INodeCompletionCheck
{
    public List<Condition> checkpoints;
    public bool 检测未完成;

    public bool Check()
    {
        if (!检测未完成)
        {
            return checkpoints.All(n => n.IsComplete);
        }
        else
        {
            return checkpoints.Any(n => !n.IsComplete);
        }
    }
}
