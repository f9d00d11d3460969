/*
 * Writes saved on/off values by ID instead of touching GameObjects, then calls
 * GameSceneManager.ReSetActivation and finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[Node(NodeAttribute.NodeType.Action, "01-物体操作/使用ID激活或隐藏物体")]
public class ActivationWithKeyAction : NodeCompleteAction
{
    [Inject] SaveHandler _sh;
    [Inject] GameSceneManager _gsm;
    public List<SQLIdHolder> ActiveIds;
    public List<SQLIdHolder> DeactiveIds;

    public ActivationRecorder AddActiveID;
    public ActivationRecorder AddDeactiveID;

    /// <summary>
    /// In the editor, dropping a recorder into an Add field appends its ID to the matching list and
    /// clears the field, so the field acts as an input slot.
    /// </summary>
    void OnValidate()
    {
        if (AddActiveID)
        {
            if (AddActiveID.ID != null) { ActiveIds.Add(AddActiveID.ID); }
            AddActiveID = null;
        }
        if (AddDeactiveID)
        {
            if (AddDeactiveID.ID != null) { DeactiveIds.Add(AddDeactiveID.ID); }
            AddDeactiveID = null;
        }
    }

    void Awake()
    {
        ActiveIds = ActiveIds.Where(n => n == true).Distinct().ToList();
        DeactiveIds = DeactiveIds.Where(n => n == true).Distinct().ToList();
    }

    public override void OnComplete()
    {
        foreach (var id in ActiveIds)
        {
            _sh.SetValue(id, true, false);
        }
        // Deactivations are written after activations, so an ID in both lists ends up false.
        foreach (var id in DeactiveIds)
        {
            _sh.SetValue(id, false, false);
        }

        _gsm.ReSetActivation();
        FinishActing = true;
    }
}
