/*
 * A no-op static reset: this component keeps no static fields.
 */
using UnityEngine;

public class GoldControllerBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
