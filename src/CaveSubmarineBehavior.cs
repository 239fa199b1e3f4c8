using UnityEngine;

// The submarine as it lies in a cave: the sub-hunting enemies' target.
public class CaveSubmarineBehavior : MonoBehaviour {

	void Awake () {
		GameControllerBehavior.caveSubmarine = gameObject;
	}
}
