/*
 * Publishes collection events on the global message broker: entries under their own type, and
 * strings to every string subscriber.
 */
using UniRx;
using Zenject;

public class CollectionManager : IInitializable
{
    public void AddCollection<T>(T collection) where T : BaseCollection
    {
        MessageBroker.Default.Publish(collection);
    }

    public void AddCollection(string strInfo)
    {
        MessageBroker.Default.Publish(strInfo);
    }
    
    public void Initialize()
    {
    }
}
