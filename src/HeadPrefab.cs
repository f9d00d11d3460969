/*
 * A pooled falling teacher head that moves like a book; on any contact it returns to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class HeadPrefab : MonoBehaviour
{
    private Tweener tweener;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        DestroySelf();
        // Hitting the ground is harmless, but any other contact loses the game with the explosion.
        if (collision.tag != "Ground")
            GameManager_22.Instance.GameLose(true);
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
