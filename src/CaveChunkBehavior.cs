using UnityEngine;

public class CaveChunkBehavior : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
