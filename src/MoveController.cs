/*
 * Slides a game root horizontally between three screens with DOTween and toggles the left and
 * right buttons for each screen. Start takes the screen's short-to-long side ratio, picks a slide
 * distance bjz from it, then places the root for the current index. MoveBtn steps the index by its
 * argument, while MoveGame(int, float) jumps to an index and stores it. onMove is set while a
 * tween runs and blocks button steps until the tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class MoveController : MonoBehaviour
{
    public Transform gameRoot;
    public GameObject rightBtn;
    public GameObject leftBtn;
    public int nowMoveIndex = 1;
    private float speed = 0.4f;

    public float bjz;

    /// <summary>
    /// Short side over long side; for example, 1080 by 1920 gives 0.5625.
    /// </summary>
    public float v;
	// Use this for initialization
	void Start ()
    {
        v = 0;

        print(Screen.width);
        print(Screen.height);

        if(Screen.width > Screen.height)
        {
            v = (float)Screen.height / Screen.width;
        }
        else if (Screen.height > Screen.width)
        {
            v = (float)Screen.width / Screen.height;
        }
        else
        {
            // A square screen leaves v at 0, which matches no ratio below, so bjz still ends at
            // 600.
            bjz = 600f;
        }

        v = float.Parse(v.ToString("#0.0000"));

        // The first ratio within 0.03 wins and the bands overlap, so order matters: a v of 0.6
        // matches 0.625 first and gets 560, not 575.
        if (Mathf.Abs(0.5f - v) <= 0.03f)
        {
            bjz = 640f;
        }
        else if (Mathf.Abs(0.5625f - v) <= 0.03f)
        {
            bjz = 600f;
        }
        else if (Mathf.Abs(0.625f - v) <= 0.03f)
        {
            bjz = 560f;
        }
        else if (Mathf.Abs(0.6f - v) <= 0.03f)
        {
            bjz = 575f;
        }
        else if (Mathf.Abs(0.4615f - v) <= 0.03f)
        {
            bjz = 640f;
        }
        else
        {
            bjz = 600f;
        }


        // Parents whose names start with "30" use a shifted layout with index 1 at -bjz. With bjz
        // zeroed for this first call, every index lands at X 0, and the real distance is restored
        // for later slides.
        if (gameRoot.parent.name.StartsWith("30"))
        {
            var a = bjz;
            bjz = 0f;
            MoveGame();
            bjz = a;
        }
        else MoveGame();
    }



    bool onMove = false;

    public NodeController[] nc;

    /// <summary>
    /// 点击按钮回调
    /// </summary>
    public void MoveBtn(int i)
    {
        // Drops presses while a slide tween is still running.
        if (onMove) return;

        // Index stays within 0 to 2; screen 2 is reached after a jump to screen 1 leaves right shown.
        if (nowMoveIndex + i >= 0 && nowMoveIndex + i <= 2)
        {
            nowMoveIndex += i;
            
            MoveGame();
        }
    }

    public void MoveGame()
    {
        switch (nowMoveIndex)
        {
            case 0:
                onMove = true;
                if (gameRoot.parent.name.StartsWith("30"))
                {
                    gameRoot.DOLocalMoveX(0, speed).OnComplete(delegate ()
                    {
                        onMove = false;
                    });
                }
                else
                {
                    gameRoot.DOLocalMoveX(bjz, speed).OnComplete(delegate ()
                    {
                        onMove = false;
                    });
                }

                leftBtn.SetActive(false);
                rightBtn.SetActive(true);

                leftBtn.SetActive(false);
                rightBtn.SetActive(true);
                break;
            case 1:
                onMove = true;
                if (gameRoot.parent.name.StartsWith("30"))
                {
                    gameRoot.DOLocalMoveX(-bjz, speed).OnComplete(delegate ()
                    {
                        onMove = false;
                    });
                }
                else
                {
                    gameRoot.DOLocalMoveX(0, speed).OnComplete(delegate ()
                    {
                        onMove = false;
                    });
                }

                

                leftBtn.SetActive(true);
                rightBtn.SetActive(false);
                break;
            case 2:
                // As the jump to screen 2, in the unshifted layout.
                MoveGame(2, speed);
                break;
        }



       
        // Skips the completion check when that slot is unassigned or destroyed; nc needs an entry
        // for each index reached.
        if(nc[nowMoveIndex])
            nc[nowMoveIndex].CheckCompletion();
    }

    /// <summary>
    /// Unshifted layout: 0 at bjz, 1 at 0, 2 at -bjz, over time t. Unlike MoveGame(), it runs no
    /// completion check and shows both buttons on screen 1.
    /// </summary>
    public void MoveGame(int i,float t)
    {
        switch (i)
        {
            case 0:
                onMove = true;
                gameRoot.DOLocalMoveX(bjz, t).OnComplete(delegate ()
                {
                    onMove = false;
                });
                leftBtn.SetActive(false);
                rightBtn.SetActive(true);

                leftBtn.SetActive(false);
                rightBtn.SetActive(true);
                break;
            case 1:
                onMove = true;
                gameRoot.DOLocalMoveX(0, t).OnComplete(delegate ()
                {
                    onMove = false;
                });
                leftBtn.SetActive(true);
                rightBtn.SetActive(true);
                break;
            case 2:
                onMove = true;
                gameRoot.DOLocalMoveX(-bjz, t).OnComplete(delegate ()
                {
                    onMove = false;
                });

                leftBtn.SetActive(true);
                rightBtn.SetActive(false);
                break;
        }

        // Stored even for values outside 0 to 2, which start no tween.
        nowMoveIndex = i;
    }
}
