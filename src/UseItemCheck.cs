/*
 * Completes an item-use action when the configured item is dropped onto this object's 2D trigger.
 * A matching ItemInfo message marks the item usable. Entering the trigger then arms a listener for
 * the "ItemDragEnd" message, and leaving the trigger disposes it. When the drag ends inside, each
 * complete child of this object's NodeController runs its check. The item is deleted for a child
 * that is acting, unless KeepItem is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UniRx;
using UnityEngine.Serialization;
using Zenject;

[Node(NodeAttribute.NodeType.Action, "03-道具相关/使用道具")]
public class UseItemCheck : NodeCompleteAction
{
    public ItemInfo ItemInfo;
    public bool KeepItem;

    /// <summary>
    /// ItemIsUseable means the dragged item matches ItemInfo. CanUse means it is currently over
    /// this trigger.
    /// </summary>
    private bool ItemIsUseable = false;
    private bool CanUse = false;
    private IDisposable disposable;

    [Inject]
    private InventoryController _ic;

    public void Awake()
    {
        MessageBroker.Default.Receive<ItemInfo>().Subscribe(info =>
        {
            if (ItemInfo.Equals(info))
            {
                ItemIsUseable = true;
            }
        }).AddTo(this);
        MessageBroker.Default.Receive<string>().Subscribe(info =>
        {
            // A drag that ends outside the trigger clears the usable flag, so the next drag must
            // announce the item again.
            if (info.Equals("ItemDragEnd") && !CanUse)
            {
                ItemIsUseable = false;
                disposable?.Dispose();
            }
        }).AddTo(this);
    }

    public override void OnComplete()
    {
        FinishActing = true;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (ItemIsUseable)
        {
            CanUse = true;
            disposable = MessageBroker.Default.Receive<string>().Subscribe(info =>
            {
                if (info.Equals("ItemDragEnd") && CanUse)
                {
                    ItemIsUseable = false;
                    CanUse = false;
                    //Complete
                    foreach(var n in gameObject.GetComponent<NodeController>().CompleteChildNodes)
                    {
                        n.CheckCompletion();
                        // IsActing is read right after CheckCompletion, so deletion depends on the
                        // child's command already having been subscribed.
                        if (n.IsActing && !KeepItem)
                        {
                            SoundManager.Instance.PlaySoundEffect(AudioTypeDefault.Audio_UseItem);
                            _ic.DeleteItem(ItemInfo);
                        }
                    }
                }
            }).AddTo(this);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (ItemIsUseable)
        {
            // Leaving the trigger disposes the armed listener, so a drag that ends afterward is
            // handled only by the check in Awake.
            disposable?.Dispose();
            CanUse = false;
        }
    }
}
