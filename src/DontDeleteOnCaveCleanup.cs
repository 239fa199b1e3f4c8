using UnityEngine;

// Keeps a spawned cave object when the cave is left.
public class DontDeleteOnCaveCleanup : MonoBehaviour {

	public bool dontDelete;
}
