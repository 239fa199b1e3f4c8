/*
 * Holds the static gameStarting flag, which ClearAllStatics sets back to false.
 */
using UnityEngine;

public class LobbyManagerBehavior : MonoBehaviour {
	public static bool gameStarting;

	public static void ClearAllStatics() {
		gameStarting = false;
	}
}
