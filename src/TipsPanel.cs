/*
 * Shows a level's hint slots, which unlock in order, each after a rewarded video. Awake parses a
 * JSON tip table into rows keyed by their Level field. OnEnable restyles each descendant whose
 * name starts with the two-character slot prefix as unlocked, next to unlock, or locked. Tip IDs
 * are the previous scene name, a dash and the slot number, and unlocked IDs are saved in the
 * player's game data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;

using Ads;
using DoozyUI;
using Zenject;

public class TipsPanel : MonoBehaviour
{
    [Inject]
    AdvertisementManager _am;

    [Inject]
    TalkingDataController _tdc;

    [Inject]
    PlayerManager _pm;

    public TextAsset txtTips;

    Dictionary<string,Dictionary<string, string>> dictAllTips;

    private Color clr1;
    private Color clr2;
    private Color clr3;

    /// <summary>
    /// Slot waiting on the rewarded video; the callback takes no arguments, so it reads the slot
    /// from here.
    /// </summary>
    private int nIndexTmp = 0;

    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        UpdateTips();
    }

    private void Init()
    {
        // White marks unlocked slots, the second colour marks the next slot to unlock, and the
        // third marks locked ones.
        clr1 = new Color(1f, 1f, 1f);
        clr2 = new Color(193f / 255f, 236f / 255f, 110f / 255f);
        clr3 = new Color(116f / 255f, 209f / 255f, 243f / 255f); ;

        dictAllTips = new Dictionary<string, Dictionary<string, string>>();

        if (txtTips)
        {
            List<Dictionary<string, string>> listJsonData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(txtTips.text);

            foreach (var item in listJsonData)
            {
                string strKey = "";
                // A row without Level leaves a null key, and Add throws on that or on a repeated
                // Level.
                item.TryGetValue("Level", out strKey);
                dictAllTips.Add(strKey, item);
            }
        }
    }

    private void UpdateTips()
    {
        foreach (GameObject item in base.gameObject
            .Descendants()
            .Where(n=>n.name.StartsWith("提示")))
        {
            // Substring(2) drops the prefix: in scene "5", slot "3" gives "5-3" and the previous
            // key "5-2"; a non-numeric suffix makes int.Parse throw.
            var strFinalKey = GameSceneManager.Instance.PreScene.name + "-" + item.name.Substring(2);
            var strLastKey = GameSceneManager.Instance.PreScene.name + "-" + (int.Parse(item.name.Substring(2)) - 1);

            var trans = item.transform.Find("TextTips");
            var trans1 = item.transform.Find("bg");

            if(IsTipsUnlocked(strFinalKey))
            {
                trans.GetComponent<Text>().text = GetTips(GameSceneManager.Instance.PreScene.name, item.name.Substring(2));

                trans.gameObject.SetActive(true);
                trans1.gameObject.SetActive(false);

                item.GetComponent<Image>().color = clr1;
            }
            else if (IsTipsUnlocked(strLastKey) || item.name.Substring(2) == "1")
            {
                trans.gameObject.SetActive(false);
                trans1.gameObject.SetActive(true);

                item.GetComponent<Image>().color = clr2;
            }
            else
            {
                trans.gameObject.SetActive(false);
                trans1.gameObject.SetActive(true);

                item.GetComponent<Image>().color = clr3;
            }
        }
    }

    public void GetCurLevelTips(int nTipIndex)
    {
        var strNewTipsID = GameSceneManager.Instance.PreScene.name + "-" + nTipIndex;

        //如果已解锁提示则直接返回
        if (IsTipsUnlocked(strNewTipsID)) return;

        //如果不是第一个提示，则判断上一个提示是否解锁
        if (nTipIndex > 1)
        {
            var strPreTipsID = GameSceneManager.Instance.PreScene.name+ "-" + (nTipIndex - 1);

            if (!IsTipsUnlocked(strPreTipsID)) return;
        }
           

        nIndexTmp = nTipIndex;

        _am.ShowRewardVideo(AdsTestCallBack);
    }

    public void AdsTestCallBack()
    {
        _tdc.OnEvent("查看关卡" + GameSceneManager.Instance.PreScene.name + "提示");
        _tdc.OnEvent("查看关卡提示");

        var strNewTipsID = GameSceneManager.Instance.PreScene.name + "-" + nIndexTmp;

        // The return value is unused; UpdateTips below fills in the text.
        GetTips(GameSceneManager.Instance.PreScene.name, nIndexTmp.ToString());

        // Find looks at direct children only, so the unlock is saved only when the slot is a
        // direct child, whereas UpdateTips scans all descendants.
        var trans = this.transform.Find("提示"+nIndexTmp);

        if(trans)
        {
            _pm.gameData.listUnlockedTips.Add(strNewTipsID);
            _pm.gameData.SaveData();
        }

     

        UpdateTips();
    }

    public string GetTips(string strLevel, string strTipIndex)
    {
        string str = "";
        Dictionary<string, string> dictTmp = null;

        dictAllTips.TryGetValue(strLevel, out dictTmp);
        if(dictTmp != null)
        {
            GameLanguageManager.SupportedLanguage curlanguage = ReferenceHandler.GameLanguageManager.CurrentLanguage;
            // Columns are named by the language enum name plus the slot number; for example,
            // English with "2" gives "English2". A missing column returns null, and a missing
            // level returns an empty string.
            dictTmp.TryGetValue(curlanguage.ToString()+strTipIndex, out str);
        }

        return str;
    }

    public bool IsTipsUnlocked(string strTipsID)
    {
        if(_pm.gameData.listUnlockedTips.Find(n => n == strTipsID )!= null)
        {
            return true;
        }

        return false;
    }

}
