/*
 * Stops, plays or reverses the default clip of the legacy Animation on goAnim, and finishes at
 * once without waiting for playback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[Node(NodeAttribute.NodeType.Action, "06-动画相关/播放unity动画")]
public class PlayAnimationAction : NodeCompleteAction
{
    public bool Stop;
    public bool PlayReward;
    public GameObject goAnim;
    public override void OnComplete()
    {
        var comp = goAnim.GetComponent<Animation>();

        if (Stop)
        {
            comp.Stop();
            FinishActing = true;
            return;
        }

        if (!PlayReward)
        {
            // Reverse playback leaves the state's speed at -1, so forward play sets it back to 1.
            comp[comp.clip.name].speed = 1;
            comp.Play();
        }
        else
        {
            var state = comp[comp.clip.name];
            // Reverse play starts from the clip's end, so with speed -1 it runs back to time 0; a
            // 2-second clip plays backwards over 2 seconds.
            state.time = state.length;
            state.speed = -1;
            comp.Play();
        }
        FinishActing = true;
    }
}
