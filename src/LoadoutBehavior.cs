/*
 * A MonoBehaviour whose ClearAllStatics hook is empty, so calling it changes nothing.
 */
using UnityEngine;

public class LoadoutBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
