/*
 * Passes only while none of the listed node controllers reports itself complete.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 排除条件检测（可用于设置排除条件的节点检查）
/// </summary>
[NodeAttribute(NodeAttribute.NodeType.Check, "05-其他/排除条件检测")]
public class ExcludeConditionCheck : MonoBehaviour, INodeCompletionCheck
{
    public List<NodeController> Controllers;

    public bool Check()
    {
        // An empty list passes, because All returns true when there is nothing to test.
        return Controllers.All(n => !n.IsComplete);
    }
}
