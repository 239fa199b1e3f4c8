/*
 * On a running server only, SpawnObjects instantiates each prefab at the prefab's own stored
 * position and rotation, then spawns it on the network.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SceneSpawnerBehavior : MonoBehaviour {

	public GameObject[] prefabsToSpawn;

	public void SpawnObjects () {
		if (!NetworkServer.active) {
			return;
		}
		foreach (GameObject prefab in prefabsToSpawn) {
			NetworkServer.Spawn (Instantiate (prefab, prefab.transform.position, prefab.transform.rotation));
		}
	}
}
