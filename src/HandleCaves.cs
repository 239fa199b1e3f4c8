/*
 * A per-object inCave flag, separate from AIDirectorBehavior's static one.
 */
using UnityEngine;

public class HandleCaves : MonoBehaviour {

	public bool inCave;
}
