/*
 * Passes when every ActiveGo object is itself active and every InactiveGo object is itself
 * inactive; parents are ignored and empty lists pass.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Node(NodeAttribute.NodeType.Check, "01-物体状态检测")]
public class ActivationCheck : MonoBehaviour, INodeCompletionCheck
{
    public List<GameObject> ActiveGo;
    public List<GameObject> InactiveGo;
    public bool Check()
    {
        return ActiveGo.All(n => n.activeSelf == true) && InactiveGo.All(n => n.activeSelf == false);
    }
}
