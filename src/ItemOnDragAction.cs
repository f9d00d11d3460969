/*
 * Makes an inventory entry draggable. While dragging, it follows the pointer and publishes its
 * item on MessageBroker. On release, it slides back and publishes "ItemDragEnd".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenject;
using DG.Tweening;
using UniRx;

[Node(NodeAttribute.NodeType.Action, "03-道具相关/拖取道具")]
public class ItemOnDragAction : NodeCompleteAction, IDragHandler, IEndDragHandler
{
    Camera UICamera;
    Vector3 defaltPos;
    [Inject] InventoryController _ic;
    /// <summary>
    /// Caches the camera of the object named "UICamera" and the start position that OnEndDrag
    /// returns to.
    /// </summary>
    void Awake()
    {
        if (!UICamera)
        {
            UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        }
        defaltPos = transform.position;
    }

    public override void OnComplete()
    {
        FinishActing = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 vec = UICamera.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector3(vec.x, vec.y, 1);
        // Turns the sibling index into a position among active siblings. For example, index 3 with
        // one inactive earlier sibling gives 2. TempItems must follow the order of the parent's
        // active children.
        var index = transform.GetSiblingIndex();
        for (int i = index - 1; i >= 0; i--)
        {
            if (transform.parent.GetChild(i).gameObject.activeSelf == false)
            {
                index--;
            }
        }
        MessageBroker.Default.Publish(_ic.TempItems[index]);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        transform.DOMove(defaltPos, 0.2f);
        MessageBroker.Default.Publish("ItemDragEnd");
    }
}
