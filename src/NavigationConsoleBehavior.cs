using UnityEngine;

/// <summary>
/// The submarine's steering console; one player uses it at a time.
/// </summary>
public class NavigationConsoleBehavior : MonoBehaviour {
	public GameObject playerUsing;
}
