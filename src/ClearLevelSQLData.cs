/*
 * Deletes temporary save data and then calls ReSetActivation and finishes. It deletes every temp
 * table when ClearAll is set, or only the table for SaveSlotId otherwise.
 */
using System;
using UnityEngine;
using Zenject;

[Node(NodeAttribute.NodeType.Action, "05-数据相关/清除关卡数据")]
public class ClearLevelSQLData : NodeCompleteAction
{
    [Inject] SaveHandler _sh;
    [Inject] GameSceneManager _gsm;
    [Inject] InventoryController _im;
    
    public bool ClearAll;

    /// <summary>
    /// Ignored when ClearAll is true.
    /// </summary>
    public int SaveSlotId;
 
    public override void OnComplete()
    {
        if (ClearAll)
        {
            _sh.DeleteAllTempDataTable();
        }
        else
        {
            _sh.DeleteTempDataTable(SaveSlotId);
        }

        _gsm.ReSetActivation();
        FinishActing = true;
    }
}
