/*
 * Asks GameSceneManager to show the scene at sceneIndex, then finishes at once.
 */
using System;
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "04-场景相关/进入场景")]
public class ShowSceneAction : NodeCompleteAction
{
    [Zenject.Inject] GameSceneManager _gsm;
    public int sceneIndex;

    public override void OnComplete()
    {
        _gsm.ShowScene(sceneIndex);
        FinishActing = true;
    }
}
