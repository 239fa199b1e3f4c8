/*
 * Runs the base rigging of the spawned engine power console, then marks it rigged.
 */
using UnityEngine;

public class EnginePowerConsoleRiggerBehavior : SubInteriorRigger {

    public override void RigMyInstantiatedObject()
    {
        base.RigMyInstantiatedObject();

        rigged = true;
    }

}
