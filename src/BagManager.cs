/*
 * Shows inventory items as slot images under the Grids child and pops up a pickup notice. Awake
 * clears the temporary items, then listens on the global message broker. An AddItem message opens
 * the notice and fills and shows the slot at its index, and a DeleteItem string hides one slot and
 * packs the rest to the left. Both subscriptions end when this object is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BagManager : MonoBehaviour
{
	[Inject] private InventoryController _ic;

    void Awake()
    {
        _ic.DeleteAllTempItem();
        
        MessageBroker.Default.Receive<InventoryController.AddItem>().Subscribe(addItem =>
        {
            ShowItemPanel(addItem.ItemInfo);
            var item = transform.Find("Grids").GetChild(addItem.ItemIndex).gameObject;
            item.GetComponent<Image>().sprite = addItem.ItemInfo.ItemSprite;
            item.SetActive(true);
        }).AddTo(this);

        MessageBroker.Default.Receive<string>().Subscribe(a =>
        {
            if (a.StartsWith("DeleteItem"))
            {
                // The text after the ten-character prefix is the index: "DeleteItem1" with slots 0
                // to 3 active moves the sprites of 2 and 3 into slots 1 and 2, then hides slot 3.
                var index = int.Parse(a.Substring(10));
                var grids = transform.Find("Grids");
                // Later active slots move their sprites one slot to the left and the last active
                // slot is hidden, so slot i keeps showing TempItems[i].
                while (index + 1 < grids.childCount && grids.GetChild(index + 1).gameObject.activeSelf)
                {
                    grids.GetChild(index).GetComponent<Image>().sprite = grids.GetChild(index + 1).GetComponent<Image>().sprite;
                    index += 1;
                }
                grids.GetChild(index).gameObject.SetActive(false);
            }
        }).AddTo(this);
    }

    void ShowItemPanel(ItemInfo itemInfo)
    {
        Transform obj = transform.parent.Find("GetItemPanel");
        obj.Find("View/txtItem").GetComponent<Text>().text = MultiLanguageDataMgr.Instance.GetString(itemInfo.name);
        obj.Find("View/imgItem").GetComponent<Image>().sprite = itemInfo.ItemSprite;
        obj.gameObject.SetActive(true);
        obj.parent.Find("Game/Control").gameObject.SetActive(false);
    }
}
