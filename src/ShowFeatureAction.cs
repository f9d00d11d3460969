using System;
using UnityEngine;

/// <summary>
/// Only marks itself finished; feature is not used here.
/// </summary>
[Node(NodeAttribute.NodeType.Action, "02-特写操作/打开特写")]
public class ShowFeatureAction : NodeCompleteAction
{
    [Zenject.Inject] GameSceneManager _gsm;
    public GameObject feature;
    public override void OnComplete()
    {
        FinishActing = true;
    }
}
