using System;
using UniRx;
using UniRx.Async;

/// <summary>
/// Shows a talk; the task ends after the last line and after the callback, when given, completes.
/// </summary>
public interface ITalkManager
{
    UniTask ShowTalk(TalkInfoBase talk, IObservable<Unit> callback);
}
