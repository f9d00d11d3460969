/*
 * Publishes this grid's transform; ItemCollections answers by opening the grid's item details.
 */
using UniRx;
using UnityEngine;

public class ItemCollectionGrid : MonoBehaviour
{
	public ItemCollection itemCollection;

	public void ShowItemInfoPanel()
	{
		MessageBroker.Default.Publish(transform);
	}
}
