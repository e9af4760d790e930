/*
 * Creates chests from a prefab at a given point or at defaultLocation, and gives each the callback
 * to run once it has been emptied.
 */
using UnityEngine;
using UnityEngine.Events;

public class ChestSpawner : Singleton<ChestSpawner>
{
	public GameObject chestPrefab;
	public Vector3 defaultLocation;

	public void SpawnChest(Vector3 location, UnityAction onChestOpenedCallback)
	{
		var chest = Instantiate(chestPrefab, location, Quaternion.identity);
		// Rotation comes from the prefab, not identity.
		chest.transform.rotation = chestPrefab.transform.rotation;
		chest.GetComponent<ChestController>().SetOnOpenCallback(onChestOpenedCallback);
	}

	public void SpawnChest(UnityAction onChestOpenedCallback)
	{
		SpawnChest(defaultLocation, onChestOpenedCallback);
	}
}
