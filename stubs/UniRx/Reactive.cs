// Stand-in for UniRx (ReactiveProperty, BoolReactiveProperty, ReactiveCollection), written for this build.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>Emits the current value on subscribe and every later different value.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly Subject<T> _changed = new Subject<T>();
        private T _value;

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                _changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(_value);
            return _changed.Subscribe(observer);
        }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue)
        {
        }
    }

    /// <summary>A list that tells subscribers about each add and remove, after the change.</summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        /// <summary>
        /// Unlike UniRx, whose add and remove events carry the index and the item, this stub sends
        /// events built with no arguments; Clear and replacing an item raise nothing here, while
        /// UniRx reports them as reset and replace.
        /// </summary>
        private readonly Subject<CollectionAddEvent<T>> _add = new Subject<CollectionAddEvent<T>>();
        private readonly Subject<CollectionRemoveEvent<T>> _remove = new Subject<CollectionRemoveEvent<T>>();

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => _add.AsObservable();
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => _remove.AsObservable();

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _add.OnNext(new CollectionAddEvent<T>());
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _remove.OnNext(new CollectionRemoveEvent<T>());
        }
    }
}
