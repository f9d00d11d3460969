/*
 * Deletes every saved data table through SaveHandler, then calls GameSceneManager.ReSetActivation,
 * as the ID-based activation action does after writing values, and finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[Node(NodeAttribute.NodeType.Action, "05-数据相关/清除所有数据")]
public class ClearAllSQLData : NodeCompleteAction
{
    [Inject] SaveHandler _sh;
    [Inject] GameSceneManager _gsm;
    [Inject] InventoryController _im;
 
    public override void OnComplete()
    {
        _sh.DeleteAllDataTable();

        _gsm.ReSetActivation();
        FinishActing = true;
    }
}
