/*
 * On Awake this registers its GameObject as GameControllerBehavior.submarine; ClearAllStatics is
 * empty.
 */
using UnityEngine;

public class MoveSubmarine : MonoBehaviour {

	public GameObject subStats;

	void Awake () {
		GameControllerBehavior.submarine = gameObject;
	}

	public static void ClearAllStatics () {
	}
}
