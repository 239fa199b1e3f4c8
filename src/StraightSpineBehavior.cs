using UnityEngine;
using UnityEngine.Networking;

public class StraightSpineBehavior : NetworkBehaviour {

	// A networked spine is removed by the server for everyone, a local one here.
	public void DestroyStraightSpine () {
		if (GetComponent<NetworkIdentity> () == null) {
			Destroy (gameObject);
		} else if (isServer) {
			NetworkServer.Destroy (gameObject);
		}
	}
}
