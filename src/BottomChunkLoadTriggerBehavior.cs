/*
 * An empty ClearAllStatics: this component holds no static state.
 */
using UnityEngine;

public class BottomChunkLoadTriggerBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
