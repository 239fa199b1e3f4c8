/*
 * A MonoBehaviour whose ClearAllStatics hook is empty, so calling it changes nothing.
 */
using UnityEngine;

public class LoadoutPlayerPanelBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
