/*
 * Publishes this grid's transform; EndingCollections answers by opening the grid's ending details.
 */
using UniRx;
using UnityEngine;

public class EndingCollectionGrid : MonoBehaviour
{
	public EndingCollection endingCollection;

	public void ShowEndingInfoPanel()
	{
		MessageBroker.Default.Publish(transform);
	}
}
