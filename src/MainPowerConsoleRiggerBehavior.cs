/*
 * Rigs the main power console like any sub-interior object, then flags it rigged.
 */
using UnityEngine;

public class MainPowerConsoleRiggerBehavior : SubInteriorRigger {
	public override void RigMyInstantiatedObject() {
		base.RigMyInstantiatedObject ();
		rigged = true;
	}
}
