/*
 * A pooled falling book: each time it is enabled it slides down 1500 local units over 7 seconds,
 * and on any trigger contact it returns to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class BookPrefab : MonoBehaviour {

    private Tweener tweener;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        DestroySelf();
        // Touching an object tagged Ground loses the game without the explosion, while any other
        // contact counts as a caught book.
        if (collision.tag == "Ground")
            GameManager_22.Instance.GameLose(false);
        else
            GameManager_22.Instance.GetBook();
    }

    private void OnEnable()
    {
        tweener = transform.DOLocalMoveY(-1500, 7);
        tweener.SetEase(Ease.Linear);
    }

    public void DestroySelf()
    {
        tweener.Kill(true);
        GameManager_22.Instance.Destroy(gameObject);
    }

}
