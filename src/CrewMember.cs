/*
 * Keeps NetworkManagerBehavior.crewMembers in step with this object: it joins at Start when
 * autoAddToCrew is set, is never added twice, and leaves whenever it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CrewMember : NetworkBehaviour {
	public bool isBot;
	public bool autoAddToCrew = true;
	public bool canRemove = true;

	void Start() {
		if (autoAddToCrew) {
			AddToCrew ();
		}
	}

	public void AddToCrew() {
		if (!NetworkManagerBehavior.crewMembers.Contains (gameObject)) {
			NetworkManagerBehavior.crewMembers.Add (gameObject);
		}
	}

	void OnDisable() {
		if (NetworkManagerBehavior.crewMembers.Contains (gameObject)) {
			NetworkManagerBehavior.crewMembers.Remove (gameObject);
		}
	}
}
