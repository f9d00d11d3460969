using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Node(NodeAttribute.NodeType.Check, "04-密码相关/点击顺序/物体点击顺序包含检测")]
public class IncludeExcludeClickOrderCheck : MonoBehaviour, INodeCompletionCheck
{
    public ClickOrderCheck clickOrderCheck;

    public List<GameObject> IncludeGos;
    public List<GameObject> ExcludeGos;
    public bool NeedIncludeAll;

    /// <summary>
    /// Without NeedIncludeAll every click must be in IncludeGos and none in ExcludeGos; otherwise
    /// no excluded object may be clicked and every included one must be.
    /// </summary>
    public bool Check()
    {
        var includes = IncludeGos.Select(n => n.name);
        var excludes = ExcludeGos.Select(n => n.name);
        // && binds tighter than ||, so this is (not NeedIncludeAll and all clicks allowed) or
        // (NeedIncludeAll, no excludes clicked and all includes clicked).
        return !NeedIncludeAll && clickOrderCheck.CurrentOrder.All(n => includes.Contains(n) && !excludes.Contains(n))
            || NeedIncludeAll && excludes.All(n => !clickOrderCheck.CurrentOrder.Contains(n))
            && includes.All(n => clickOrderCheck.CurrentOrder.Contains(n));
    }
}
