using System;
using UnityEngine;

/// <summary>
/// Closes the feature shown under the game scene's FeatureRoot, then marks itself finished.
/// </summary>
[Node(NodeAttribute.NodeType.Action, "02-特写操作/关闭当前特写")]
public class CloseFeatureAction : NodeCompleteAction
{
    [Zenject.Inject] GameSceneManager _gsm;
    public override void OnComplete()
    {
        _gsm.CloseFeature();
        FinishActing = true;
    }
}
