/*
 * Names the cave kinds; UNASSIGNED, the first value, is the default.
 */
using UnityEngine;

public class CaveBehavior : MonoBehaviour {

	public enum CaveType { UNASSIGNED, CAVE, CRABSHACK, BOSS }
}
