/*
 * Passes a link to GameSceneManager so it can be opened.
 */
using UnityEngine;

public class LevelManager_30 : MonoBehaviour
{

    public void OpenEvaluateLink(string url)
    {
        GameSceneManager.Instance.OpenWebLink(url);
    }
}
