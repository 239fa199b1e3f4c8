// Stand-in for the hardInput key-binding asset (third-party, not rebuilt): each action name bound to one fixed key, read through UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

public static class hardInput
{
	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
		{ "Interact", KeyCode.E }, { "Attack", KeyCode.Mouse0 }
	};

	public static bool GetKey(string keyName) { return keys.TryGetValue(keyName, out KeyCode k) && Input.GetKey(k); }
	public static bool GetKeyDown(string keyName) { return keys.TryGetValue(keyName, out KeyCode k) && Input.GetKeyDown(k); }

	// There are no secondary bindings, so both ask for the primary key's name.
	public static string GetKeyName(string keyName, bool secondary) { return keys.TryGetValue(keyName, out KeyCode k) ? k.ToString() : ""; }
}
