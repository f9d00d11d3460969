/*
 * Switches two lists of GameObjects on and off, with an optional alpha fade first. Awake cleans
 * the lists. OnComplete fades in each inactive object that is to be shown and fades out each
 * active object that is to be hidden. It then waits for the fade to end and sets the final states,
 * using an ActivationRecorder where one is attached. FinishActing is set only after that last
 * step, so with a fade the node finishes about FadeTime seconds later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

[Node(NodeAttribute.NodeType.Action, "01-物体操作/激活或隐藏物体")]
public class ActivationAction : NodeCompleteAction
{
    public List<GameObject> ActivateGos = new List<GameObject>();
    public List<GameObject> DeactivateGos = new List<GameObject>();
    public Ease fadeEase = Ease.Linear;
    /// <summary>
    /// When true, objects are switched directly with SetActive even if they carry an
    /// ActivationRecorder.
    /// </summary>
    public bool IgnoreActivationRecorder;
    [Space(10)]
    public float FadeTime;
    /// <summary>
    /// Chooses which component is faded. Each object in both lists needs that component, or for
    /// SpriteGourp, SpriteRenderers on its children.
    /// </summary>
    public FadeType fadeType;

    public enum FadeType
    {
        Image,
        CanvasGroup,
        Sprite,
        SpriteGourp,
    }

    void Awake()
    {
        // The Unity bool conversion drops unassigned or destroyed entries, and Distinct removes
        // repeats, so each object is handled once.
        ActivateGos = ActivateGos.Where(n => n == true).Distinct().ToList();
        DeactivateGos = DeactivateGos.Where(n => n == true).Distinct().ToList();
    }

    public override async void OnComplete()
    {
        // A FadeTime of zero skips all tweening and waiting and switches the states at once.
        if (FadeTime != 0)//淡入淡出
        {
            //播放淡入淡出动画
            if (ActivateGos.Where(n => n.activeSelf == false).Union(DeactivateGos.Where(n => n.activeSelf == true)).Count() > 0)
            {
                foreach (var go in ActivateGos.Where(n => n.activeSelf == false))
                {
                    switch (fadeType)
                    {
                        case FadeType.Image:
                            // Alpha is set to 0 before activation so the object starts its fade
                            // invisible rather than at its previous alpha.
                            var tempColor = go.GetComponent<Image>().color;
                            tempColor.a = 0;
                            go.GetComponent<Image>().color = tempColor;
                            go.SetActive(true);
                            go.GetComponent<Image>().DOFade(1, FadeTime).SetEase(fadeEase);
                            break;
                        case FadeType.CanvasGroup:
                            go.GetComponent<CanvasGroup>().alpha = 0;
                            go.SetActive(true);
                            go.GetComponent<CanvasGroup>().DOFade(1, FadeTime).SetEase(fadeEase);
                            break;
                        case FadeType.Sprite:
                            var spriteColor = go.GetComponent<SpriteRenderer>().color;
                            spriteColor.a = 0;
                            go.GetComponent<SpriteRenderer>().color = spriteColor;
                            go.SetActive(true);
                            go.GetComponent<SpriteRenderer>().DOFade(1, FadeTime).SetEase(fadeEase);
                            break;
                        case FadeType.SpriteGourp:
                            // The object is activated first because GetComponentsInChildren
                            // without includeInactive skips components on inactive GameObjects, so
                            // an inactive group would yield no sprites.
                            go.SetActive(true);
                            var sprites = go.GetComponentsInChildren<SpriteRenderer>();
                            foreach (var sprite in sprites)
                            {
                                var tempSpriteColor = sprite.color;
                                tempSpriteColor.a = 0;
                                sprite.color = tempSpriteColor;
                                sprite.DOFade(1, FadeTime).SetEase(fadeEase);
                            }
                            break;
                    }
                }
                // Fading out leaves these objects active; they are hidden only by the loop after
                // the wait.
                foreach (var go in DeactivateGos.Where(n => n.activeSelf))
                {
                    switch (fadeType)
                    {
                        case FadeType.Image:
                            go.GetComponent<Image>().DOFade(0, FadeTime).SetEase(fadeEase);
                            break;
                        case FadeType.CanvasGroup:
                            go.GetComponent<CanvasGroup>().DOFade(0, FadeTime).SetEase(fadeEase);
                            break;
                        case FadeType.Sprite:
                            go.GetComponent<SpriteRenderer>().DOFade(0, FadeTime).SetEase(fadeEase);
                            break;
                        case FadeType.SpriteGourp:
                            var sprites = go.GetComponentsInChildren<SpriteRenderer>();
                            foreach (var sprite in sprites)
                            {
                                sprite.DOFade(0, FadeTime).SetEase(fadeEase);
                            }
                            break;
                    }
                }

                // Waits the fade length rounded up to whole milliseconds, e.g. a FadeTime of 0.25
                // gives 250 ms and 0.0004 gives 1 ms.
                await Task.Delay(Mathf.CeilToInt(FadeTime * 1000));
            }
        }

        // Runs for every listed object, including ones already in the target state, so an attached
        // recorder still gets the SetActive call.
        foreach (var go in ActivateGos)
        {
            if (go.GetComponent<ActivationRecorder>() && !IgnoreActivationRecorder)
            {
                go.GetComponent<ActivationRecorder>().SetActive(true);
            }
            else
            {
                go.SetActive(true);
            }
        }
        foreach (var go in DeactivateGos)
        {
            if (go.GetComponent<ActivationRecorder>() && !IgnoreActivationRecorder)
            {
                go.GetComponent<ActivationRecorder>().SetActive(false);
            }
            else
            {
                go.SetActive(false);
            }
        }
        FinishActing = true;
    }
}
