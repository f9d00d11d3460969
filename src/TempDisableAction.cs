/*
 * On completion, hides the objects, shows them again after InactiveDelay milliseconds, then marks
 * acting as finished.
 */
using System;
using UnityEngine;
using System.Threading.Tasks;

[NodeAttribute(NodeAttribute.NodeType.Action, "01-物体操作/临时隐藏物体")]
public class TempDisableAction : NodeCompleteAction
{
    public int InactiveDelay = 0;
    public GameObject[] gos;

    public override async void OnComplete()
    {
        Array.ForEach(gos, n => n.SetActive(false));
        await Task.Delay(InactiveDelay);
        Array.ForEach(gos, n => n.SetActive(true));
        // FinishActing becomes true only after the objects are shown again.
        FinishActing = true;
    }
}
