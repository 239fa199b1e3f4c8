/*
 * A MonoBehaviour whose ClearAllStatics hook is empty, so calling it changes nothing.
 */
using UnityEngine;

public class OnlineMenuBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
