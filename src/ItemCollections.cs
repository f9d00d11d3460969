/*
 * Shows the items gallery, whose slots unlock as items are obtained, plus a details panel. Awake
 * reads the JSON descriptions and binds an ItemCollection to each Grid slot, then listens on the
 * broker. A GetItem string unlocks, saves and reports a new item, an item grid's Transform opens
 * its details, and UpdateView re-unlocks every saved name. It then hides itself, and its
 * subscriptions stay live.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ItemCollections : BaseCollections {
	[Inject] private PlayerManager _pm;
    [Inject] private TalkingDataController _tdc;
    private Transform root, itemInfoPanel;
    public TextAsset txtItemDes; // 读取保存的道具文件（json格式）
    Dictionary<string, Dictionary<string, string>> dictItemDes; // 读取保存的道具文件数据

    void Awake()
    {
	    root = transform.Find("道具Root/道具图Mask/Root");
	    itemInfoPanel = transform.Find("ItemInfoPanel");
	    InitItems();

	    MessageBroker.Default.Receive<string>().Subscribe(a =>
	    {
		    if (a.StartsWith("GetItem"))
		    {
			    // Drops the seven-character prefix, so "GetItemKey" yields the name "Key".
			    string strItemName = a.Substring(7);
			    var itemCollection = listCollection.Find(item => (item as ItemCollection).strName == strItemName) as ItemCollection;
			    // Names with no entry and items already unlocked stop here, so each item is saved
			    // and reported once.
			    if (itemCollection == null || itemCollection.bIsUnlock)
			    {
				    return;
			    }
			    UnlockGrid(strItemName);
			    _pm.gameData.listItemInfoString.Add(strItemName);
			    _pm.gameData.SaveData();
			    _tdc.OnEvent("解锁道具：" + strItemName);
		    }
	    }).AddTo(this);
	    
	    MessageBroker.Default.Receive<Transform>().Subscribe(itemGrid =>
	    {
		   // Ending grids publish Transforms too; only ItemCollectionGrid carriers are handled.
		   if (itemGrid.GetComponent<ItemCollectionGrid>() != null)
		   {
			   ShowItemInfoPanel(itemGrid.GetComponent<ItemCollectionGrid>().itemCollection);
		   }
	    }).AddTo(this);

	    MessageBroker.Default.Receive<string>().Subscribe(a =>
	    {
		   if (a.StartsWith("UpdateView"))
		   {
			   // Restores grid visuals from the saved names; unlocking an already unlocked grid
			   // only redraws it.
			   for (int i = 0; i < _pm.gameData.listItemInfoString.Count; i++)
			   {
				   UnlockGrid(_pm.gameData.listItemInfoString[i]);
			   }
		   }
	    }).AddTo(this);
	    gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the last Grid under root whose entry has this name, or null when none match.
    /// </summary>
    Transform FindCollectionGrid(string strItemName)
    {
	    Transform transform = null;
	    var rootChildren = root.GetComponentsInChildren<Transform>();
	    foreach(var item in rootChildren)
	    {
		    if (item.name.StartsWith("Grid") && item.GetComponent<ItemCollectionGrid>().itemCollection.strName == strItemName )
		    {
			    transform = item;
		    }
	    }
	    return transform;
    }

    public void UnlockGrid(string strItemName)
    {
	    // Marks the entry unlocked and shows imgBg and imgItem, the latter with the item's sprite.
	    Transform transform = FindCollectionGrid(strItemName);
	    var itemCollection = transform.GetComponent<ItemCollectionGrid>().itemCollection;
	    itemCollection.bIsUnlock = true;
	    transform.Find("imgBg").gameObject.SetActive(true);
	    transform.Find("imgItem").gameObject.SetActive(true);
	    transform.Find("imgItem").GetComponent<Image>().sprite = itemCollection.spCollection;
    }

    public void ShowItemInfoPanel(ItemCollection item)
    {
	    itemInfoPanel.Find("View/imgItem").GetComponent<Image>().sprite = item.spCollection;
	    string des = "";
	    string name = item.strName;
	    Dictionary<string, string> dictDes = new Dictionary<string, string>();
	    // Entries are named by their 中文名称 value, which is also the key InitItems stored.
	    if (dictItemDes.TryGetValue(item.strName, out dictDes))
	    {
		    string strLanguageHead = "中文";
		    switch (ReferenceHandler.GameLanguageManager.CurrentLanguage)
		    {
			    case GameLanguageManager.SupportedLanguage.Chinese:
				    strLanguageHead = "中文";
				    break;
			    
			    case GameLanguageManager.SupportedLanguage.English:
				    strLanguageHead = "英文";
				    break;
			    
			    case GameLanguageManager.SupportedLanguage.Japanese:
				    strLanguageHead = "日文";
				    break;
			    
			    default:
				    break;
		    }
		    var strLanguageName = strLanguageHead + "名称";
		    var strLanguageText = strLanguageHead + "描述";

		    // A missing key leaves the text null, as TryGetValue clears its out value.
		    dictDes.TryGetValue(strLanguageName, out name);
		    dictDes.TryGetValue(strLanguageText, out des);
	    }
	    itemInfoPanel.Find("View/txtItem").GetComponent<Text>().text = name;
	    itemInfoPanel.Find("View/Des/txtDes").GetComponent<Text>().text = des;
	    itemInfoPanel.gameObject.SetActive(true);
    }
    
    // 根据json文件写入物品情报
    public void InitItems()
    {
	    // Each JSON record with a 中文名称 key is stored under that name and bound to the next empty
	    // Grid slot in hierarchy order. The same name loads the ItemInfo. Records without the key
	    // are skipped, and a repeated name throws from Dictionary.Add.
	    dictItemDes = new Dictionary<string, Dictionary<string, string>>();
	    string strItemDes = txtItemDes.text;
	    List<Dictionary<string, string>> listDesDicResult = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(strItemDes);
	    var rootChildren = root.GetComponentsInChildren<Transform>();
	    foreach (var item in listDesDicResult)
	    {
		    string strItemName = "";
		    if (item.TryGetValue("中文名称", out strItemName))
		    {
			    dictItemDes.Add(strItemName, item);
				foreach (var itemGrid in rootChildren)
				{
					if (itemGrid.name.StartsWith("Grid") && itemGrid.GetComponent<ItemCollectionGrid>().itemCollection == null)
					{
						var itemCollection = new ItemCollection(strItemName);
						itemGrid.GetComponent<ItemCollectionGrid>().itemCollection = itemCollection;
						listCollection.Add(itemCollection);
						break;
					}
				}
		    }
	    }
    }
}
