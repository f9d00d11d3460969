using System;
using UnityEngine;

/// <summary>
/// Shows feature under the game scene's FeatureRoot, then marks itself finished.
/// </summary>
[Node(NodeAttribute.NodeType.Action, "02-特写操作/打开特写")]
public class ShowFeatureAction : NodeCompleteAction
{
    [Zenject.Inject] GameSceneManager _gsm;
    public GameObject feature;
    public override void OnComplete()
    {
        _gsm.ShowFeature(feature);
        FinishActing = true;
    }
}
