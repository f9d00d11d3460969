/*
 * Keeps a GameObject's active state in the save store under its ID. CheckActivation restores the
 * state, with DefaultActivation passed as the default, and SetActive saves and applies it. Paired
 * objects copy the state and adverse objects take its opposite.
 */
using System;
using UnityEngine;
using Zenject;

public class ActivationRecorder : MonoBehaviourWithID
{
    public bool DefaultActivation;
    public GameObject[] PairGos;
    public GameObject[] AdverseGos;

    [Inject]
    private SaveHandler _sh;

    public virtual void CheckActivation()
    {
        bool isActive = _sh.GetValue(ID, DefaultActivation);
        gameObject.SetActive(isActive);
        Array.ForEach(PairGos, n => n.SetActive(isActive));
        Array.ForEach(AdverseGos, n => n.SetActive(!isActive));
    }

    public virtual void SetActive(bool active)
    {
        _sh.SetValue(ID, active, false);

        gameObject.SetActive(active);
        Array.ForEach(PairGos, n => n.SetActive(active));
        Array.ForEach(AdverseGos, n => n.SetActive(!active));
    }
}
