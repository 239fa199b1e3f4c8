/*
 * Destroys its object over the network when the LeaveCave event fires. It subscribes only if the
 * local player is already known to be the server at Awake.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DeleteOnExitCave : NetworkBehaviour {

	bool isServerOrig = false;
	// Use this for initialization
	void Awake () {
		isServerOrig = (NetworkManagerBehavior.myPlayerNetworking != null && NetworkManagerBehavior.myPlayerNetworking.isServer);
		if(isServerOrig)
		{
			NetworkManagerBehavior.LeaveCave += DestroySelf;
		}
	}
	
	void OnDisable()
	{
		if(isServerOrig)
		{
			// Unsubscribes under the same condition used to subscribe, so clients never touch the
			// event.
			NetworkManagerBehavior.LeaveCave -= DestroySelf;
		}
	}

	void DestroySelf()
	{
		if(gameObject != null)
		{
			if(GetComponent<NetworkIdentity>() != null)
			{
				NetworkServer.Destroy(gameObject);
			}
			else
			{
				// Without a NetworkIdentity, the object is destroyed only locally, after an error
				// is logged.
				Debug.LogError("GameObject " + gameObject + "has a DeleteOnExitCave component" +
				" but no network identity. Destroying manually.");
				Destroy(gameObject);
			}
		}
	}
}
