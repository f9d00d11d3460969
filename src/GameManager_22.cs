/*
 * Runs a catch-the-books minigame. GameStart sets off a one-second countdown in Update. After
 * that, every second Update drops either a book or a teacher head into one of five columns, taking
 * objects from GoPool instances. The prefabs report catches and losses back through the static
 * Instance. Once ten books are caught the spawner is hidden and a row of heads appears. The player
 * then wins by stepping off either edge of the columns while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager_22 : MonoBehaviour {

    /// <summary>
    /// Set in Awake so the book and head prefabs can reach the manager.
    /// </summary>
    public static GameManager_22 Instance;
    GoPool poolBook, poolHead;

    /// <summary>
    /// Column the character stands in, from 0 to nColumn - 1; it starts in the middle column, 2.
    /// </summary>
    int nLocationIndex;
    int nCurrentBookNum, nMaxBookNum;

    Transform transCharacter, transSpawn;
    public Transform transBasket, transManyHeads;
    public Text txtProgress, txtCountDown;

    public GameObject goBook, goHead;

    public GameObject goWin, goLose;

    bool bGameStart;

    int nCountDown;
    float fTimerCountDown;

    float timer, deltaDropTime;
    /// <summary>
    /// nDropBookNum counts books spawned, which is separate from nCurrentBookNum, the number
    /// caught.
    /// </summary>
    int nDropBookNum, nColumn;

    private void Awake()
    {
        Instance = this;

        nLocationIndex = 2;

        nMaxBookNum = 10;
        transCharacter = transform.Find("View/主角/主角本体");
        transSpawn = transform.Find("View/Spawn");

        transBasket = transform.Find("View/主角/主角本体/篮子位置");
        transManyHeads = transform.Find("View/一排老师头");

        txtProgress = transform.Find("View/进度").GetComponent<Text>();
        txtCountDown = transform.Find("View/倒计时").GetComponent<Text>();

        // Both pools spawn under transSpawn, which has one child for each column.
        poolBook = new GoPool(goBook, transSpawn);
        poolHead = new GoPool(goHead, transSpawn);

        bGameStart = false;
        nCountDown = 3;
        fTimerCountDown = 0;

        timer = 0;
        deltaDropTime = 1;
        nDropBookNum = 0;
        nColumn = 5;
    }

    private void Update()
    {
        if (!bGameStart)
            return;

        // The countdown shows 3, 2, 1 and Start one second apart, then hides at -1. That frame
        // still returns, so drops begin on the next frame.
        if (nCountDown != -1)
        {
            fTimerCountDown += Time.deltaTime;
            if (fTimerCountDown >= 1)
            {
                fTimerCountDown = 0;
                nCountDown--;
                if (nCountDown == 0)
                    txtCountDown.text = "Start";
                else if (nCountDown == -1)
                    txtCountDown.gameObject.SetActive(false);
                else
                    txtCountDown.text = nCountDown.ToString();
            }
            return;
        }

        timer += Time.deltaTime;
        if (timer >= deltaDropTime)
        {
            timer = 0;
            // Random.Range with ints excludes the upper bound, so with 5 columns the index is 0 to
            // 4.
            int index = Random.Range(0, nColumn);
            Transform transDrop = transSpawn.GetChild(index);
            // The roll hits 0 with a 1-in-5 chance, and that drops a head instead of a book.
            if (Random.Range(0, nColumn) == 0)//突然来了个老师头
            {
                poolHead.GetGo(transDrop);
            }
            else
            {
                // After 10 books have spawned, a book roll drops nothing, so only heads keep
                // falling.
                if (nDropBookNum != nMaxBookNum)
                {
                    poolBook.GetGo(transDrop);
                    nDropBookNum++;
                }
            }

        }
    }

    public void Pause()
    {
        // Toggles between paused and normal time.
        Time.timeScale = Time.timeScale == 0 ? 1 : 0;
    }

    public void MoveLeft()
    {
        nLocationIndex--;
        // Winning needs the game paused and the heads row showing, with a step past the left edge.
        // For example, index 0 minus 1 gives -1. In any other case the index is clamped back into
        // range.
        if (Time.timeScale == 0 && transManyHeads.gameObject.activeSelf && nLocationIndex == -1)
        {
            Time.timeScale = 1;
            transCharacter.gameObject.SetActive(false);
            goWin.SetActive(true);
        }
        else
        {
            // The character snaps to the sibling transform whose index matches the column.
            nLocationIndex = Mathf.Clamp(nLocationIndex, 0, nColumn - 1);
            transCharacter.position = transCharacter.parent.GetChild(nLocationIndex).position;
        }
    }

    public void MoveRight()
    {
        nLocationIndex++;
        if (Time.timeScale == 0 && transManyHeads.gameObject.activeSelf && nLocationIndex == nColumn)
        {
            Time.timeScale = 1;
            transCharacter.gameObject.SetActive(false);
            goWin.SetActive(true);
        }
        else
        {
            nLocationIndex = Mathf.Clamp(nLocationIndex, 0, nColumn - 1);
            transCharacter.position = transCharacter.parent.GetChild(nLocationIndex).position;
        }
    }

    public void GetBook()
    {
        nCurrentBookNum++;

        txtProgress.text = nCurrentBookNum + "/" + nMaxBookNum;

        // At 10 of 10 books the spawner and its falling objects are hidden and the heads row is
        // shown.
        if (nCurrentBookNum == nMaxBookNum)
        {
            transSpawn.gameObject.SetActive(false);
            transManyHeads.gameObject.SetActive(true);
        }
    }

    public void Destroy(GameObject go)
    {
        // Objects whose name begins with Book go back to the book pool, and every other object
        // goes to the head pool.
        if (go.name.StartsWith("Book"))
            poolBook.RestoreGo(go);
        else
            poolHead.RestoreGo(go);
    }

    public void GameLose(bool bBoom)
    {
        if (bBoom)
        {
            // The explosion is shown only when a head hits the character.
            transCharacter.Find("爆炸").gameObject.SetActive(true);
        }
        goLose.SetActive(true);
    }

    public void GameWin()
    {
        goWin.SetActive(true);
    }

    public void GameStart()
    {
        bGameStart = true;
        txtCountDown.text = nCountDown.ToString();
    }
}




/// <summary>
/// Reuses inactive GameObjects from a queue and instantiates a new one from goPrefab only when the
/// queue is empty.
/// </summary>
public class GoPool
{
    int nInitNum;
    Queue<GameObject> queueIdelGo;
    Transform transParent;
    GameObject goPrefab;
    public GoPool(GameObject goTmp, Transform transParentTmp = null)
    {
        nInitNum = 0;
        transParent = transParentTmp;
        goPrefab = goTmp;
        queueIdelGo = new Queue<GameObject>();
        // Because nInitNum is 0, nothing is created in advance.
        for (int i = 0; i < nInitNum; i++)
        {
            GameObject go = GameObject.Instantiate(goPrefab, transParent);
            go.SetActive(false);
            queueIdelGo.Enqueue(go);
        }
    }

    public GameObject GetGo(Transform transParentTmp = null,bool bResetPos = true)
    {
        GameObject go;
        // A null argument falls back to the parent given to the constructor.
        Transform transParentCurrent = transParentTmp == null ? transParent : transParentTmp;
        if (queueIdelGo.Count == 0)
        {
            go = GameObject.Instantiate(goPrefab, transParentCurrent);
            Debug.Log("init");
        }
        else
        {
            go = queueIdelGo.Dequeue();
            go.transform.SetParent(transParentCurrent);
            go.SetActive(true);
            Debug.Log("dequeue");
        }

        // When bResetPos is set, the object snaps to its parent's position, which is the column's
        // spawn point.
        if(bResetPos)
        go.transform.position = transParentCurrent.position;
        return go;
    }

    public void RestoreGo(GameObject go)
    {
        // A returned object is deactivated before it is queued, and GetGo activates it again.
        go.SetActive(false);
        queueIdelGo.Enqueue(go);
    }
}
