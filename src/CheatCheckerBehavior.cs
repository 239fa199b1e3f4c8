using UnityEngine;

public class CheatCheckerBehavior : MonoBehaviour {

	// A cheated or custom game saves no stats.
	public static bool cheatedOrCustomGame;

	public static void ClearAllStaticsAfterSave () {
		cheatedOrCustomGame = false;
	}
}
