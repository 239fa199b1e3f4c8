/*
 * An empty ClearAllStatics, kept so the static reset has a target.
 */
using UnityEngine;

public class CaveGenerationAdvisorBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
