using UnityEngine;

public class SubmarineHatchBehavior : MonoBehaviour {

	// Set once a cave has fully loaded.
	public static bool caveIsReady;

	void Awake () {
		GameControllerBehavior.hatchBehavior = this;
	}

	public static void ClearAllStatics () {
		caveIsReady = false;
	}
}
