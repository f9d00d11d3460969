/*
 * Passes while the clicks so far form a prefix of the correct order, compared by name.
 */
using UnityEngine;
using System.Linq;

[Node(NodeAttribute.NodeType.Check, "04-密码相关/点击顺序/物体点击顺序中途检测")]
public class FollowClickOrderCheck : MonoBehaviour, INodeCompletionCheck
{
    public ClickOrderCheck clickOrderCheck;

    public bool Check()
    {
        // For example, clicks A,B against A,B,C pass, and no clicks at all pass.
        return clickOrderCheck.CurrentOrder.SequenceEqual(clickOrderCheck.CorrectOrder
            .Select(n => n.name).Take(clickOrderCheck.CurrentOrder.Count));
    }
}
