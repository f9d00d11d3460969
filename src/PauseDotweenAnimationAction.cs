/*
 * Pauses the first DOTweenAnimation found on Go and finishes at once; any other DOTweenAnimation
 * components on Go are untouched.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[Node(NodeAttribute.NodeType.Action, "06-动画相关/暂停Dotween动画")]
public class PauseDotweenAnimationAction : NodeCompleteAction
{
    public GameObject Go;
    public override void OnComplete()
    {
        Go.GetComponent<DOTweenAnimation>().DOPause();
        FinishActing = true;
    }
}
