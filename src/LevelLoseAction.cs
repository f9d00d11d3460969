/*
 * Ends the level as lost. It plays the lose sound, records the collection entry "ending" plus
 * endingInfoName, calls LevelWin(false) on the GameSceneManager instance and finishes.
 */
using UnityEngine;

[Node(NodeAttribute.NodeType.Action, "09-关卡相关/关卡失败")]
public class LevelLoseAction : NodeCompleteAction
{
    public string endingInfoName;
    [Zenject.Inject] private CollectionManager collectionManager;

    public override void OnComplete()
    {
        SoundManager.Instance.PlaySoundEffect(AudioTypeDefault.Audio_Lose);
        AddEnding();
        GameSceneManager.Instance.LevelWin(false);
        FinishActing = true;
    }
    public void AddEnding()
    {
        collectionManager.AddCollection("ending" + endingInfoName);
    }
}
