/*
 * Level-select view that pages by drag or buttons and keeps each level node's look in step with
 * PlayerManager's GameData. In Awake it subscribes four handlers to string messages on the default
 * MessageBroker. The prefixes "Pass", "UpdateView", "UnlockLevel" and "ending" refresh pass marks,
 * the gray lock material or ending stars under root. Start finds the page dots and label and shows
 * the first page. Dragging, releasing and NextOrPrePage all end in MoveX, which tweens root and
 * updates the dot and label.
 */
using DG.Tweening;
using System;
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class SelectLevelRootManager : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public Camera UICamera;

    private int nMaxPageNum;
    private float posx;
    private float PreviousRootPosition;
    private float time;
    private int CurrentPageIndex;

    private Transform root;
    private Transform pointRoot;
    private Transform pointRootWhite;
    private Text txtPage;
    private Material matGray;
    [Inject] private PlayerManager _pm;

    private void Awake()
    {
        root = transform.Find("Mask/root");
        // One gray material is shared by every locked node; a null material restores the default
        // look.
        matGray = new Material(Shader.Find("Custom/Gray"));
        // Every handler receives every published string and filters by prefix. AddTo(this) ends
        // the subscriptions when this object is destroyed.
        MessageBroker.Default.Receive<string>().Subscribe(a =>
        {
            if (a.StartsWith("Pass"))
            {
                // Strips the 4-letter "Pass" prefix, so "Pass5" shows imgPass on every transform
                // named "5".
                string _passScene = a.Substring(4);
                var childTransforms = root.GetComponentsInChildren<Transform>();
                foreach (Transform _item in childTransforms)
                {
                    if (_item.name == _passScene)
                    {
                        _item.Find("imgPass").gameObject.SetActive(true);
                    }
                }
            }
        }).AddTo(this);

        MessageBroker.Default.Receive<string>().Subscribe(a =>
        {
            if (a.StartsWith("UpdateView"))
            {
                // Only nodes carrying a NodeController are treated as levels. Their names are
                // parsed as 1-based level numbers and compared to the 0-based GameData indices.
                var childRoot = root.gameObject.Descendants().Where(n => n.GetComponent<NodeController>());
                foreach (var item in childRoot)
                {
                    var nScene = int.Parse(item.name) - 1;
                    if (nScene > _pm.gameData.unlockMaxLevelIndex)
                    {
                        item.GetComponent<Image>().material = matGray;
                    }
                    else
                    {
                        item.GetComponent<Image>().material = null;
                    }
                    // The refresh only hides imgPass beyond the passed index; showing it is left
                    // to the "Pass" message.
                    if (nScene > _pm.gameData.passMaxLevelIndex) {
                        item.transform.Find("imgPass").gameObject.SetActive(false);
                    }
                }
                // 隐藏所有已完成结局的标记点？
                Transform[] ts = root.GetComponentsInChildren<Transform>();
                // Every Star child's imgStarCheck is reset first, so the loop below re-marks
                // exactly the endings in listEndingString.
                foreach (var item in ts)
                {
                    if (item.name.StartsWith("Star")) {
                        Transform tmp = item.Find("imgStarCheck");
                        if (tmp!=null) {
                            tmp.gameObject.SetActive(false);
                        }
                    }
                }

                // Entries are "level-ending". For example, "3-2" finds the first transform named
                // "3" and shows its Star/Star2/imgStarCheck.
                foreach( var _ending in _pm.gameData.listEndingString) {
                    var _level = _ending.Split('-')[0];
                    var _endingNum = _ending.Split('-')[1];
                    foreach (var item in ts)
                    {
                        if (item.name==_level) {
                            item.Find("Star/Star"+_endingNum).
                                Find("imgStarCheck").
                                    gameObject.SetActive(true);
                            break;
                        }
                    }

                }
            }
        }).AddTo(this);

        MessageBroker.Default.Receive<string>().Subscribe(a =>
        {
            if (a.StartsWith("UnlockLevel"))
            {
                // Strips the 11-letter "UnlockLevel" prefix, so "UnlockLevel7" clears the gray
                // material on nodes named "7".
                string strSceneNum = a.Substring(11);
                var childRoot = root.gameObject.Descendants().Where(n => n.name == strSceneNum);
                foreach (var item in childRoot)
                {
                    item.GetComponent<Image>().material = null;
                }
            }
        }).AddTo(this);
        // 解锁新结局，显示已获得
        MessageBroker.Default.Receive<string>().Subscribe(a =>
            {
            if (a.StartsWith("ending"))
            {
                // Strips "ending", so "ending3-2" marks ending 2 of level 3. The return leaves
                // only this callback, after the first matching transform.
                string _endInfo = a.Substring(6);
                var _level = _endInfo.Split('-')[0];
                var _ending = _endInfo.Split('-')[1];
                var childTransforms = root.GetComponentsInChildren<Transform>();
                foreach (Transform _item in childTransforms)
                {
                    if (_item.name == _level)
                    {
                        _item.Find("Star/Star" + _ending).
                            Find("imgStarCheck").
                                    gameObject.SetActive(true);  // 结局可点
                        return;
                    }
                }
                }

            }).AddTo(this);
    }

    // Use this for initialization
    void Start()
    {
        pointRoot = transform.parent.Find("选关页小点");
        pointRootWhite = pointRoot.Find("白点");
        txtPage = transform.parent.Find("翻页/当前页数").GetComponent<Text>();
        // The page count is the number of root's children; MoveX here places root and the label on
        // page 0.
        nMaxPageNum = root.childCount;
        MoveX();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (posx == 0)
        {
            this.posx = UICamera.ScreenToWorldPoint(Input.mousePosition).x;
            this.time = Time.time;
            this.PreviousRootPosition = root.position.x;
        }
        else
        {
            root.position += new Vector3(UICamera.ScreenToWorldPoint(Input.mousePosition).x - this.posx, 0, 0);
            this.posx = UICamera.ScreenToWorldPoint(Input.mousePosition).x;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Same flick rule as a press of 0.05 s to under 1 s with more than 0.8 units of travel;
        // otherwise root snaps back.
        if (Time.time - this.time >= 1 || Time.time - this.time < 0.05f ||
            Mathf.Abs(root.position.x - this.PreviousRootPosition) <= 0.8f)
        {
            this.MoveX();
            return;
        }
        if (root.position.x - this.PreviousRootPosition < 0)
        {
            if (CurrentPageIndex < nMaxPageNum - 1)
            {
                CurrentPageIndex++;
            }
            this.MoveX();
            return;
        }
        else
        {
            if (CurrentPageIndex > 0)
            {
                CurrentPageIndex--;
            }
            this.MoveX();
            return;
        }
    }


    private void MoveX()
    {
        // Page n sits at local x = -650·n. Index 3 on five pages tweens to -1950 and the label
        // reads "4/5".
        root.DOLocalMoveX(CurrentPageIndex * -650, 0.3f);
        pointRootWhite.position = pointRoot.GetChild(CurrentPageIndex).position;
        txtPage.text = (CurrentPageIndex +1).ToString() +"/"+ nMaxPageNum.ToString();
        posx = 0;
    }

    // 翻页，并保证第1页和最后1页的范围
    public void NextOrPrePage(bool bNext = true) {
        // A button press steps one page, and the clamp keeps the index within 0 to nMaxPageNum-1.
        CurrentPageIndex = bNext ? CurrentPageIndex+1 : CurrentPageIndex-1;
        CurrentPageIndex = Mathf.Clamp(CurrentPageIndex, 0, nMaxPageNum-1);
        MoveX();
    }
}
