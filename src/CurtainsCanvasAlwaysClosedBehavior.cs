/*
 * On Awake, forces the curtains closed by clearing "open" and jumping straight to
 * "CurtainsClosed".
 */
using UnityEngine;

public class CurtainsCanvasAlwaysClosedBehavior : MonoBehaviour {

	public Animator curtainsAnimator;

	// Use this for initialization
	void Awake () {
		curtainsAnimator.SetBool ("open", false);
		curtainsAnimator.Play ("CurtainsClosed", 0);
	}
}
