/*
 * Ends the level as won. It plays the win sound, records the collection entry "ending" plus
 * endingInfoName, calls LevelWin(true) on the GameSceneManager instance and finishes.
 */
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "09-关卡相关/关卡胜利")]
public class LevelWinAction : NodeCompleteAction
{
    public string endingInfoName;
    [Zenject.Inject] private CollectionManager collectionManager;

    public override void OnComplete()
    {
        SoundManager.Instance.PlaySoundEffect(AudioTypeDefault.Audio_Win);
        AddEnding();
        GameSceneManager.Instance.LevelWin(true);
        FinishActing = true;
    }
    public void AddEnding()
    {
        collectionManager.AddCollection("ending" + endingInfoName);
    }
}
