// Stand-in for UniRx (UniRx.Triggers: UpdateAsObservable, OnDestroyAsObservable; AddTo(Component);
// Button.OnClickAsObservable), written for this build.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.UI;
using Disposable = System.Reactive.Disposables.Disposable;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    /// <summary>Hidden helper component: relays its GameObject's Update and OnDestroy.</summary>
    internal sealed class ObservableTrigger : MonoBehaviour
    {
        internal readonly Subject<Unit> Updated = new Subject<Unit>();
        internal readonly Subject<Unit> Destroyed = new Subject<Unit>();
        internal readonly List<IDisposable> Owned = new List<IDisposable>();
        internal bool IsDestroyed;

        internal static ObservableTrigger Of(Component component)
        {
            var trigger = component.GetComponent<ObservableTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<ObservableTrigger>();
            }
            return trigger;
        }

        private void Update() => Updated.OnNext(Unit.Default);

        private void OnDestroy()
        {
            IsDestroyed = true;
            var owned = Owned.ToArray();
            Owned.Clear();
            foreach (var d in owned)
            {
                d.Dispose();
            }
            Destroyed.OnNext(Unit.Default);
            Destroyed.OnCompleted();
            Updated.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>Emits each frame the component's GameObject updates; completes when it is destroyed.</summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            component == null ? Rx.Empty<Unit>() : Rx.AsObservable(ObservableTrigger.Of(component).Updated);

        /// <summary>Emits once and completes when the component's GameObject is destroyed.</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null)
            {
                return Rx.Return(Unit.Default);
            }
            var trigger = ObservableTrigger.Of(component);
            return trigger.IsDestroyed ? Rx.Return(Unit.Default) : Rx.AsObservable(trigger.Destroyed);
        }
    }
}

namespace UniRx
{
    public static class ComponentDisposableExtensions
    {
        /// <summary>Disposes when the component's GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = Triggers.ObservableTrigger.Of(component);
            if (trigger.IsDestroyed)
            {
                disposable.Dispose();
            }
            else
            {
                trigger.Owned.Add(disposable);
            }
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            Rx.Create<Unit>(o =>
            {
                void Clicked() => o.OnNext(Unit.Default);
                button.onClick.AddListener(Clicked);
                return Disposable.Create(() => button.onClick.RemoveListener(Clicked));
            });
    }
}
