/*
 * Drives every DOTweenAnimation on Go in one chosen mode. Reset and Kill finish at once. Other
 * modes finish after the longest delay plus duration, with MoveCon hidden during the wait.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using System.Threading.Tasks;

[Node(NodeAttribute.NodeType.Action, "06-动画相关/播放Dotween动画")]
public class PlayDoTweenAnimationAction : NodeCompleteAction
{
    public enum Type
    {
        Forward,
        Backword,
        Reset,
        Restart,
        Kill,
        Countinue,
    }
    public GameObject Go;
    public Type PlayType;
    /// <summary>
    /// When false, the node finishes without waiting, and MoveCon is switched off and straight back
    /// on.
    /// </summary>
    public bool AutoDelay = true;
    /// <summary>
    /// Optional object kept inactive while the animations play.
    /// </summary>
    public GameObject MoveCon;

    public override async void OnComplete()
    {
        var anims = Go.GetComponents<DOTweenAnimation>();
        float maxTime = 0;
        foreach (var anim in anims)
        {
            switch (PlayType)
            {
                case Type.Forward:
                    // Rewinding first makes Forward always start from the beginning, unlike
                    // Countinue, which resumes from the current position.
                    anim.DORewind();
                    anim.DOPlayForward();
                    break;
                case Type.Backword:
                    anim.DOPlayBackwards();
                    break;
                case Type.Reset:
                    anim.DORewind();
                    // Reset and Kill act on every animation, then finish at once.
                    FinishActing = true;
                    break;
                case Type.Restart:
                    anim.DORestart();
                    break;
                case Type.Countinue:
                    anim.DOPlayForward();
                    break;
                case Type.Kill:
                    anim.DOKill();
                    FinishActing = true;
                    break;
            }
        }
        if (FinishActing)
        {
            return;
        }
        // The wait is the largest delay plus duration; animations of 0.5 s + 1 s and 0 s + 2 s
        // give 2 s, so 2000 ms.
        maxTime = anims.Max(n => n.delay + n.duration);

        if (MoveCon)
        {
            MoveCon.SetActive(false);
        }
        if (AutoDelay)
        {
            await Task.Delay(Mathf.CeilToInt(maxTime * 1000));
        }
        if (MoveCon)
        {
            MoveCon.SetActive(true);
        }

        FinishActing = true;
    }
}
