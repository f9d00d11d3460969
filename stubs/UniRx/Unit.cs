// Stand-in for UniRx (Unit, CollectionAddEvent, CollectionRemoveEvent), written for this build.
using System;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit a, Unit b) => true;
        public static bool operator !=(Unit a, Unit b) => false;
    }

    public struct CollectionAddEvent<T>
    {
        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }
        public T Value { get; }
    }

    public struct CollectionRemoveEvent<T>
    {
        public CollectionRemoveEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }
        public T Value { get; }
    }
}
