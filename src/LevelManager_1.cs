/*
 * Chooses whether to play the course animation or show the start-game panel, based on a saved
 * flag.
 */
using UnityEngine;
using Zenject;

public class LevelManager_1 : MonoBehaviour
{
    [Inject] private PlayerManager _pm;

    public GameObject goCourseConfirm;
    public GameObject goCourse;
    public GameObject goStartGame;

    Animation anim;

    void Awake()
    {
        anim = GetComponent<Animation>();

        if (_pm.gameData.bPlayCourseMovie)
        {
            goCourse.SetActive(true);
            anim.enabled = true;
        }
        else
            goStartGame.SetActive(true);
    }

    public void ShowCourseConfirm()
    {
        goCourseConfirm.SetActive(true);
        // Clearing and saving the flag means later visits go straight to the start-game panel.
        _pm.gameData.bPlayCourseMovie = false;
        _pm.gameData.SaveData();
    }

    public void ResetAnim()
    {
        // Rewinds the default clip's animation state to its beginning.
        anim[anim.clip.name].time = 0;
    }
}
