// Stand-in for UniRx (Unit, CollectionAddEvent, CollectionRemoveEvent), written for this build.
namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public struct CollectionAddEvent<T>
    {
    }

    public struct CollectionRemoveEvent<T>
    {
    }
}
