/*
 * The static reset does nothing here; no static fields exist.
 */
using UnityEngine;

public class CaveSceneBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
