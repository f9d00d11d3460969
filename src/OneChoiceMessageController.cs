/*
 * Single-button dialog that registers with the injected MessageManager on Start and unregisters on
 * destroy. ShowMessage fills both texts from a OneChoiceMessage, wires one click handler and shows
 * the panel. The click runs the message's action, hides the panel and sets the flag IsFinish
 * reports.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class OneChoiceMessageController : MonoBehaviour, MessageManager.IOneChoiceMessageHandler
{
    [Inject] private MessageManager _mm;
    public Text MessageText;
    public Text ButtonText;
    public Button Button;
    private bool isFinish;
    private CompositeDisposable _cd = new CompositeDisposable();

    public bool IsFinish()
    {
        return isFinish;
    }
    private void Start()
    {
        gameObject.SetActive(false);
        _mm.AddHandler<OneChoiceMessageController>(this);
    }

    private void OnDestroy()
    {
        _mm.DropHandler<OneChoiceMessageController>(this);
    }

    public void ShowMessage(MessageManager.IMessage imessage)
    {
        // While the panel is visible, a new message is ignored here, so the current button handler
        // is not replaced.
        if (gameObject.activeSelf)
        {
            return;
        }

        if (imessage is MessageManager.OneChoiceMessage)
        {
            MessageManager.OneChoiceMessage message = (imessage as MessageManager.OneChoiceMessage);
            MessageText.text = message.Message;
            ButtonText.text = message.ChoiceTitle;
            Button.OnClickAsObservable().Subscribe(_ =>
                {
                    message.ChoiceAction?.Invoke();
                    gameObject.SetActive(false);
                    isFinish = true;
                    // Clearing the subscriptions keeps each later ShowMessage from stacking
                    // another click handler on the same button.
                    _cd.Clear();
                }).AddTo(_cd);
            isFinish = false;
            gameObject.SetActive(true);
        }
    }

}
