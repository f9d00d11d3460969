/*
 * Plays the pickup sound, adds the item to the inventory and records a collection entry, then
 * finishes at once.
 */
using System;
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "03-道具相关/拾取道具")]
public class GetItemAction : NodeCompleteAction
{
    public ItemInfo item;

    [Zenject.Inject] private InventoryController _im;
    [Zenject.Inject] private CollectionManager _cm;

    public override void OnComplete()
    {
        SoundManager.Instance.PlaySoundEffect(AudioTypeDefault.Audio_GetItem);
        _im.GetItem(item);
        // The key is "GetItem" plus the asset name, e.g. "GetItemKey" for an item named Key.
        _cm.AddCollection("GetItem" + item.name);
        FinishActing = true;
    }
}
