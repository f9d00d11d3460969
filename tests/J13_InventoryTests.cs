/*
 * Tests the item bag: picking up an item, showing it in grid slots, and dragging a slot onto a
 * door that uses it. Setup shows GameUIPanel, builds a level whose Pick node gives
 * Settings.Items[0] and whose Door runs its Open child (which counts into used) when given that
 * item, then clicks Pick. DragOver starts a drag, notes the ItemInfo published meanwhile, sends
 * the trigger messages to the door with the slot's collider, ends the drag and runs fifteen
 * frames.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameHost;
using static Xunit.Assert;

public class J13_InventoryTests
{
    static int used;
    /// <summary>
    /// These fields are shared across tests and set again by Setup.
    /// </summary>
    static Transform ui, door;
    /// <summary>
    /// One event object serves every drag call.
    /// </summary>
    static readonly PointerEventData e = new PointerEventData(null);

    // The bag shown; a level whose key is picked up and whose door takes it.
    static void Setup(bool keep)
    {
        World.Start();
        World.GameScene();
        (ui = GameObject.Find("UIRoot").transform.Find("GameUIPanel")).gameObject.SetActive(true);
        used = 0;
        var level = World.Level(l =>
        {
            ClickNode(l, "Pick").AddComponent<GetItemAction>().item = Settings.Items[0];
            var use = Child(l, "Door", typeof(NodeController)).AddComponent<UseItemCheck>();
            use.ItemInfo = Settings.Items[0];
            // keep decides whether using the item leaves it in the bag.
            use.KeepItem = keep;
            var open = Child(l, "Door/Open", typeof(NodeController)).AddComponent<UnityEventAction>();
            (open.events = new UnityEngine.Events.UnityEvent()).AddListener(() => used++);
            use.GetComponent<NodeController>().CompleteChildNodes.Add(open.GetComponent<NodeController>());
        });
        door = level.transform.Find("Door");
        World.Click(level.transform.Find("Pick").gameObject);
        World.Frames(2);
    }

    static Transform Grid(int i) => ui.Find("Bag/Grids/Grid" + i);

    static ItemOnDragAction Drag(int i) => Grid(i).GetComponent<ItemOnDragAction>();

    static ItemInfo DragOver(ItemOnDragAction drag, params string[] messages)
    {
        ItemInfo heard = null;
        // Only OnDrag runs inside the subscription, so an item counts only if it is published as
        // the drag starts.
        using (MessageBroker.Default.Receive<ItemInfo>().Subscribe(i => heard = i))
            drag.OnDrag(e);
        // SendMessage calls the door's trigger methods by name, as if the slot's collider had
        // entered or left.
        foreach (var m in messages) door.SendMessage(m, drag.GetComponent<Collider2D>());
        drag.OnEndDrag(e);
        World.Frames(15);
        return heard;
    }

    [Fact]
    public void J13_Inventory()
    {
        Setup(false);
        var key = Settings.Items[0];
        var ic = World.Resolve<InventoryController>();
        var cup = Asset<ItemInfo>("杯子", i => i.ItemSprite = Sprite.Create());
        var rope = Asset<ItemInfo>("绳子", i => i.ItemSprite = Sprite.Create());
        True(Grid(0).gameObject.activeSelf);
        Same(key.ItemSprite, Grid(0).GetComponent<Image>().sprite);
        True(ui.Find("GetItemPanel").gameObject.activeSelf);
        // The pickup panel shows the item's text, and the game control is hidden while the panel
        // is up.
        Equal("钥匙", ui.Find("GetItemPanel/View/txtItem").GetComponent<Text>().text);
        False(ui.Find("Game/Control").gameObject.activeSelf);
        ic.GetItem(cup);

        // Dragging the key onto the door publishes the key and opens the door once; with KeepItem
        // false the key leaves the bag, so only cup remains.
        Same(key, DragOver(Drag(0), "OnTriggerEnter2D"));
        Equal(1, used);
        Equal(new[] { cup }, ic.TempItems);
        // The bag stays packed: each slot shows and announces its item.
        ic.GetItem(rope);
        Same(cup.ItemSprite, Grid(0).GetComponent<Image>().sprite);
        Same(rope.ItemSprite, Grid(1).GetComponent<Image>().sprite);
        False(Grid(2).gameObject.activeSelf);
        Same(cup, DragOver(Drag(0)));
        Same(rope, DragOver(Drag(1)));
    }

    [Fact]
    public void DropCountsOnlyOnItsTarget()
    {
        Setup(true);
        var ic = World.Resolve<InventoryController>();
        var key = ic.TempItems[0];
        var cup = Asset<ItemInfo>("杯子", i => i.ItemSprite = Sprite.Create());
        ic.GetItem(cup);
        var drag = Drag(0);
        // A drag that never touches the door uses nothing.
        DragOver(drag);
        // The cup is published but doesn't open the door, which takes only the key.
        Same(cup, DragOver(Drag(1), "OnTriggerEnter2D"));
        // Entering and then leaving before the drop doesn't count; only a drop made while still
        // inside does.
        DragOver(drag, "OnTriggerEnter2D", "OnTriggerExit2D");
        Equal(0, used);
        DragOver(drag, "OnTriggerEnter2D");
        Equal(1, used);
        True(Grid(0).gameObject.activeSelf);
        // KeepItem true leaves both key and cup in the bag, in that order.
        Equal(new[] { key, cup }, ic.TempItems);
    }
}
