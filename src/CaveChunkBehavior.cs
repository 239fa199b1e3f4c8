using UnityEngine;

public class CaveChunkBehavior : MonoBehaviour {

	// Hands the chunk's scale (negative when mirrored) to the spawn points under it.
	void Start () {
		foreach (CaveSpawnPointBehavior point in GetComponentsInChildren<CaveSpawnPointBehavior> ()) {
			point.ReceiveChunkScale (transform.localScale.x, transform.localScale.y);
		}
		foreach (CivilizationSpawnPointBehavior point in GetComponentsInChildren<CivilizationSpawnPointBehavior> ()) {
			point.ReceiveChunkScale (transform.localScale.x, transform.localScale.y);
		}
	}

	public static void ClearAllStatics () {
	}
}
