/*
 * Takes activation from a checkpoint's IsComplete instead of the save store, flipped when Invert
 * is set. SetActive applies a state without saving it.
 */
using System;
using UnityEngine;

public class ActivationRecorderWithCheckpoint : ActivationRecorder
{
    public Checkpoint checkpoint;
    public bool Invert;

    public override void CheckActivation()
    {
        gameObject.SetActive(Invert ? !checkpoint.IsComplete : checkpoint.IsComplete);
        // activeSelf is read after the SetActive above, so paired objects copy the state just
        // applied.
        Array.ForEach(PairGos, n => n.SetActive(gameObject.activeSelf));
        Array.ForEach(AdverseGos, n => n.SetActive(!gameObject.activeSelf));
    }

    public override void SetActive(bool active)
    {
        gameObject.SetActive(active);
        Array.ForEach(PairGos, n => n.SetActive(active));
        Array.ForEach(AdverseGos, n => n.SetActive(!active));
    }
}
