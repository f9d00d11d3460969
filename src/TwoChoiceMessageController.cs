/*
 * Two-button dialog with the same lifecycle as the one-choice controller. It registers with the
 * injected MessageManager on Start, unregisters on destroy and shows only TwoChoiceMessage
 * content. Each button runs its own action, hides the panel, sets the flag IsFinish returns and
 * clears both click subscriptions.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TwoChoiceMessageController : MonoBehaviour, MessageManager.ITwoChoiceMessageHandler
{
    [Inject] private MessageManager _mm;
    public Text MessageText;
    public Text Button1Text;
    public Text Button2Text;
    public Button Button1;
    public Button Button2;
    // colider提示获得奖励没有关闭提示框的bug，暂未找到原因，因此用此方法解决
    private bool isFinish;
    private CompositeDisposable _cd = new CompositeDisposable();

    public bool IsFinish()
    {
        return isFinish;
    }
    private void Start()
    {
        gameObject.SetActive(false);
        _mm.AddHandler<TwoChoiceMessageController>(this);
    }

    private void OnDestroy()
    {
        _mm.DropHandler<TwoChoiceMessageController>(this);
    }
    public void ShowMessage(MessageManager.IMessage imessage)
    {
        // While the panel is visible, a new message is ignored here, so the live button handlers
        // are not replaced.
        if (gameObject.activeSelf)
        {
            return;
        }

        // A message of another type leaves the panel hidden and isFinish unchanged.
        if (imessage is MessageManager.TwoChoiceMessage)
        {
            MessageManager.TwoChoiceMessage message = (imessage as MessageManager.TwoChoiceMessage);
            MessageText.text = message.Message;
            Button1Text.text = message.ChoiceATitle;
            Button2Text.text = message.ChoiceBTitle;
            Button1.OnClickAsObservable().Subscribe(_ =>
                {
                    message.ChoiceAAction?.Invoke();
                    gameObject.SetActive(false);
                    isFinish = true;  // colider提示获得奖励没有关闭提示框的bug，暂未找到原因，因此用此方法解决
                    // Both buttons' subscriptions share one CompositeDisposable, so a click on
                    // either removes both handlers, and the next ShowMessage starts fresh.
                    _cd.Clear();
                }).AddTo(_cd);
            Button2.OnClickAsObservable().Subscribe(_ =>
                {
                    message.ChoiceBAction?.Invoke();
                    gameObject.SetActive(false);
                    isFinish = true;  // colider提示获得奖励没有关闭提示框的bug，暂未找到原因，因此用此方法解决
                    _cd.Clear();
                }).AddTo(_cd);
            isFinish = false;
            // isFinish is reset before the panel shows, so IsFinish reads false until one of the
            // buttons is clicked.
            gameObject.SetActive(true);
        }
    }

}
