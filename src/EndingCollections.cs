/*
 * Shows the endings gallery, whose slots unlock as endings are reached, plus a details panel.
 * Awake reads the JSON descriptions and binds an EndingCollection to each Grid slot, then listens
 * on the broker. An ending-prefixed string unlocks, saves and reports a new ending, an ending
 * grid's Transform opens its details, and UpdateView re-unlocks every saved id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class EndingCollections : BaseCollections {
	public static EndingCollections Instance;
	private Transform root, EndingInfoPanel;
	Dictionary<string, Dictionary<string, string>> dictEndingDes; // 读取保存的结局文件数据
	public TextAsset txtEndingDes; // 读取保存的结局文件（json格式）  
	[Inject] private PlayerManager _pm;
	[Inject] private TalkingDataController _tdc;
	
	void Awake()
	{
		Instance = this;
		
		root = transform.Find("结局Root/结局图Mask/Root");
		EndingInfoPanel = transform.Find("EndingInfoPanel");
		InitEndings();

		MessageBroker.Default.Receive<string>().Subscribe(strEndingId =>
		{
			if (strEndingId.StartsWith("ending"))
			{
				// Strips the six-character prefix: "ending30-1" becomes the id "30-1".
				strEndingId = strEndingId.Substring(6);
				// An ending already unlocked returns here, so it is saved and reported only once.
				if (listCollection.Find(item => (item as EndingCollection).strId == strEndingId).bIsUnlock)
				{
					return;
				}
				UnlockGrid(strEndingId);
				_pm.gameData.listEndingString.Add(strEndingId);
				_pm.gameData.SaveData();
				_tdc.OnEvent("解锁结局" + strEndingId);
				if (strEndingId == "30-1") 
				{
					_tdc.OnEvent("达成全成就");
				}
			}
		}).AddTo(this);
		
		MessageBroker.Default.Receive<Transform>().Subscribe(itemGrid =>
		{
			// Item grids publish Transforms too; only ones carrying EndingCollectionGrid are
			// handled here.
			if (itemGrid.GetComponent<EndingCollectionGrid>() != null)
			{
				ShowEndingInfoPanel(itemGrid.GetComponent<EndingCollectionGrid>().endingCollection);
			}
		}).AddTo(this);
		
		MessageBroker.Default.Receive<string>().Subscribe(strEndingInfo =>
		{
			if (strEndingInfo.StartsWith("UpdateView"))
			{
				for (int i = 0; i < _pm.gameData.listEndingString.Count; i++)
				{
					UnlockGrid(_pm.gameData.listEndingString[i]);
				}
			}
		}).AddTo(this);
		
		// Hiding does not end the subscriptions, which AddTo(this) ties to destruction.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Each JSON record with a 结局ID key is stored by that id and bound to the next empty Grid slot
	/// in hierarchy order; records without the key are skipped, and a repeated id throws from
	/// Dictionary.Add.
	/// </summary>
	public void InitEndings()
	{
		dictEndingDes = new Dictionary<string, Dictionary<string, string>>();
		string strEndingDes = txtEndingDes.text;
		List<Dictionary<string, string>> listDesDicResult = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(strEndingDes);
		var rootChildren = root.GetComponentsInChildren<Transform>();
		foreach (var item in listDesDicResult)
		{
			string strEndingId = "";
			if (item.TryGetValue("结局ID", out strEndingId))
			{
				dictEndingDes.Add(strEndingId, item);
				foreach (var itemGrid in rootChildren)
				{
					if (itemGrid.name.StartsWith("Grid") && itemGrid.GetComponent<EndingCollectionGrid>().endingCollection == null)
					{
						var endingCollection = new EndingCollection(strEndingId);
						itemGrid.GetComponent<EndingCollectionGrid>().endingCollection = endingCollection;
						listCollection.Add(endingCollection);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans every descendant and keeps the last Grid whose entry has this id, or returns null when
	/// none match.
	/// </summary>
	Transform FindCollectionGrid(string strEndingId)
	{
		Transform transform = null;
		var rootChildren = root.GetComponentsInChildren<Transform>();
		foreach(var item in rootChildren)
		{
			if (item.name.StartsWith("Grid") && item.GetComponent<EndingCollectionGrid>().endingCollection.strId == strEndingId)
			{
				transform = item;
			}
		}
		return transform;
	}

	/// <summary>
	/// Marks the entry unlocked and swaps imgUnlock for imgEnd showing the entry's sprite;
	/// repeating it changes nothing more.
	/// </summary>
	void UnlockGrid(string strEndingId)
	{
		Transform transform = FindCollectionGrid(strEndingId);
		var endingCollection = transform.GetComponent<EndingCollectionGrid>().endingCollection;
		endingCollection.bIsUnlock = true;
		transform.Find("imgUnlock").gameObject.SetActive(false);
		transform.Find("imgEnd").GetComponent<Image>().sprite = endingCollection.spCollection;
		transform.Find("imgEnd").gameObject.SetActive(true);
	}

	public void ShowEndingInfoPanel(EndingCollection ending)
	{
		string des = "";
		string name = ending.strId;
		Dictionary<string, string> dictDes = new Dictionary<string, string>();
		// Without a record the panel shows the raw id and an empty description.
		if (dictEndingDes.TryGetValue(ending.strId, out dictDes))
		{
			// The language picks the key prefix, e.g. 英文名称 for English; other languages keep the
			// Chinese one.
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

			// A record lacking either key leaves that text null, since TryGetValue clears its out
			// value.
			dictDes.TryGetValue(strLanguageName, out name);
			dictDes.TryGetValue(strLanguageText, out des);
		}
		EndingInfoPanel.Find("View/txtItem").GetComponent<Text>().text = name;
		EndingInfoPanel.Find("View/Des/txtDes").GetComponent<Text>().text = des;
		EndingInfoPanel.Find("View/imgItem").GetComponent<Image>().sprite = ending.spDes;
		EndingInfoPanel.gameObject.SetActive(true);
	}
}
