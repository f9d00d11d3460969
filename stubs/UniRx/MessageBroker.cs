// Stand-in for UniRx (MessageBroker), written for this build.
// A message reaches the subscribers of exactly the static type it was published as.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    public class MessageBroker
    {
        public static readonly MessageBroker Default = new MessageBroker();

        private readonly Dictionary<Type, object> _subjects = new Dictionary<Type, object>();

        // A reset engine starts with no subscribers.
        static MessageBroker() => UnityEngine.EngineLoop.Resetting += () => Default._subjects.Clear();

        public void Publish<T>(T message)
        {
            Subject<T> subject;
            lock (_subjects)
            {
                if (!_subjects.TryGetValue(typeof(T), out var s))
                {
                    return;
                }
                subject = (Subject<T>)s;
            }
            subject.OnNext(message);
        }

        public IObservable<T> Receive<T>()
        {
            lock (_subjects)
            {
                if (!_subjects.TryGetValue(typeof(T), out var s))
                {
                    _subjects[typeof(T)] = s = new Subject<T>();
                }
                return ((Subject<T>)s).AsObservable();
            }
        }
    }
}
