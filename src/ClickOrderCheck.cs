/*
 * Records clicked objects by name and reports completion when the recorded names match the
 * configured order exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[DisallowMultipleComponent]
[NodeAttribute(NodeAttribute.NodeType.Check, "04-密码相关/点击顺序/物体点击顺序检测")]
public class ClickOrderCheck : MonoBehaviour,INodeCompletionCheck
{
    [Header("根据名字判断，勿重名")]
    public List<GameObject> CorrectOrder;

    private List<string> currentOrder=new List<string>();
    public List<string> CurrentOrder => currentOrder.ToList();

    //允许的最大次数，超过后之前的点击会被删除
    public int MaxCount = 0;

    public void AddClick(GameObject go)
    {
        currentOrder.Add(go.name);
        // Zero means no cap; with MaxCount 3, a fourth click drops the oldest one.
        if (MaxCount!=0 && MaxCount<currentOrder.Count)
        {
            currentOrder.RemoveAt(0);
        }
    }

    public void Clear()
    {
        currentOrder.Clear();
    }

    public bool Check()
    {
        // Compares names in order and by length, so extra or missing clicks fail.
        return currentOrder.SequenceEqual(CorrectOrder.Select(n=>n.name));
    }
}
