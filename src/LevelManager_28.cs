/*
 * Enables TakeBookCtrl once the character reaches local x 107 or more.
 */
using UnityEngine;

public class LevelManager_28 : MonoBehaviour
{
    public Transform Character;
    public Transform TakeBookCtrl;

    private void Update()
    {
        if (Character.localPosition.x >= 107f)
            TakeBookCtrl.gameObject.SetActive(true);
    }
}
