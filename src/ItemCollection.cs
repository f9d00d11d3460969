/*
 * An item entry whose ItemInfo loads from Resources under Items by name and supplies its sprite.
 */
using UnityEngine;

public class ItemCollection : BaseCollection
{
	public ItemInfo itemInfo;
	public ItemCollection(string strItemName)
	{
		itemInfo = Resources.Load<ItemInfo>("Items/" + strItemName);
		strName = strItemName;
		spCollection = itemInfo.ItemSprite;
	}
}
