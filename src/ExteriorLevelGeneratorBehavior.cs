/*
 * Registers itself for global access on Awake and raises a static reset event, doing nothing when
 * it has no handler.
 */
using UnityEngine;

public class ExteriorLevelGeneratorBehavior : MonoBehaviour {

	public int arrayPosition;
	public int waterType;

	public static event System.Action ResetExteriorLevel;

	void Awake () {
		GameControllerBehavior.exteriorLevelGenerator = this;
	}

	public static void CallResetExteriorLevel () {
		if (ResetExteriorLevel != null) {
			ResetExteriorLevel ();
		}
	}
}
