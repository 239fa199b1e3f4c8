/*
 * Publishes its object as GameControllerBehavior.cannon on Awake; no statics to clear.
 */
using UnityEngine;

public class CannonBehaviour : MonoBehaviour {

	void Awake () {
		GameControllerBehavior.cannon = gameObject;
	}

	public static void ClearAllStatics () {
	}
}
