/*
 * On completion, shows the objects, waits InactiveDelay milliseconds, hides them, then marks
 * acting as finished.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

[NodeAttribute(NodeAttribute.NodeType.Action, "01-物体操作/临时激活物体")]
public class TempActiveAction : NodeCompleteAction
{
    public int InactiveDelay = 0;
    public GameObject[] gos;

    public override async void OnComplete()
    {
        Array.ForEach(gos,n=>n.SetActive(true));
        // The delay is in milliseconds; with zero the hide follows at once.
        await Task.Delay(InactiveDelay);
        Array.ForEach(gos, n => n.SetActive(false));
        FinishActing = true;
    }
}
