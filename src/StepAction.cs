/*
 * Runs the first step not yet finished, or AllCompleteAction when every step is finished. The node
 * finishes when that controller's observable completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Async;

[Node(NodeAttribute.NodeType.Action, "08-其他常用/根据检测点进行步骤操作")]
public class StepAction : NodeCompleteAction
{
    [Serializable]
    public class Step
    {
        public NodeController Action;
        public List<Checkpoint> FinishCheckPoints;
    }

    public List<Step> Steps;

    public NodeController AllCompleteAction;

    public override async void OnComplete()
    {
        //找到未完成的步骤
        var steps = Steps.Where(n => !n.FinishCheckPoints.All(m => m.IsComplete)).ToList();
        if (steps.Count() > 0)
        {
            await steps[0].Action.GetObservable().ToUniTask();
        }
        else
        {
            await AllCompleteAction.GetObservable().ToUniTask();
        }

        FinishActing = true;
    }
}
