using System;
using System.Threading.Tasks;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows a talk in one panel, a line at a time; the button moves to the next line.
/// </summary>
public class TalkManager : MonoBehaviour, ITalkManager
{
    [SerializeField] private GameObject TalkPanel;
    [SerializeField] private Text TalkText;
    [SerializeField] private Button NextButton;

    public async UniTask ShowTalk(TalkInfoBase talk, IObservable<Unit> callback)
    {
        TalkPanel.SetActive(true);
        foreach (var line in talk.Talks)
        {
            TalkText.text = line;
            await NextClick();
        }
        TalkPanel.SetActive(false);

        // The callback (a node's observable) runs only after the panel is hidden.
        if (callback != null)
        {
            var done = new TaskCompletionSource<bool>();
            callback.Subscribe(_ => { }, e => done.TrySetException(e), () => done.TrySetResult(true));
            await done.Task;
        }
    }

    private async Task NextClick()
    {
        var clicked = new TaskCompletionSource<bool>();
        UnityAction onClick = () => clicked.TrySetResult(true);
        NextButton.onClick.AddListener(onClick);
        await clicked.Task;
        NextButton.onClick.RemoveListener(onClick);
    }
}
