/*
 * Holds a player_name string, empty until something assigns it.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour {

	public string player_name = string.Empty;
}
