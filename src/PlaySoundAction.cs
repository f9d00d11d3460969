/*
 * Plays audioClip through SoundManager when one is assigned; with no clip it does nothing, and
 * either way it finishes at once.
 */
using System;
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "09-其他/播放声音")]
public class PlaySoundAction : NodeCompleteAction
{
    public AudioClip audioClip;

    [Zenject.Inject] private InventoryController _im;
    [Zenject.Inject] private CollectionManager _cm;

    public override void OnComplete()
    {
        if (audioClip)
        {
            SoundManager.Instance.PlaySoundEffect(audioClip, false);
        }
        FinishActing = true;
    }
}
