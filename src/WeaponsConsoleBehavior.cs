using UnityEngine;

/// <summary>
/// The cannon's console; one player uses it at a time.
/// </summary>
public class WeaponsConsoleBehavior : MonoBehaviour {
	public GameObject playerUsing;
}
