/*
 * Holds the item list given at construction plus a temporary list, and publishes each temporary
 * add or delete on the UniRx message broker. Each message is published before the list changes, so
 * it carries the item's index from before the change.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenject;
using UniRx;
using System;

public class InventoryController : IInitializable
{
    public List<ItemInfo> Items
    {
        get; private set;
    }

    public List<ItemInfo> TempItems
    {
        get; private set;
    }

    public InventoryController(List<ItemInfo> items)
    {
        Items = items;
        TempItems = new List<ItemInfo>();
    }


    public void DeleteItem(ItemInfo item)
    {
        // An item not in the list gives IndexOf -1, so the published message is "DeleteItem-1".
        MessageBroker.Default.Publish("DeleteItem" + TempItems.IndexOf(item));
        TempItems.Remove(item);
    }


    public void DeleteAllTempItem()
    {
        // Swaps in a new list without publishing any delete messages.
        TempItems = new List<ItemInfo>();
    }

    public void GetItem(ItemInfo item)
    {
        MessageBroker.Default.Publish(new AddItem(item, TempItems.Count));
        TempItems.Add(item);
    }

    public void Initialize()
    {
    }

    public class AddItem
    {
        public ItemInfo ItemInfo;
        public int ItemIndex;

        public AddItem(ItemInfo itemInfo,int itemIndex)
        {
            ItemInfo = itemInfo;
            ItemIndex = itemIndex;
        }
    }
}
