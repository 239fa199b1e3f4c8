/*
 * Destroys its object whenever the exterior level resets, staying subscribed only while enabled.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DestroyOnLevelReset : NetworkBehaviour {

	void OnEnable () {
		ExteriorLevelGeneratorBehavior.ResetExteriorLevel += DestroyThisObject;	
	}
	
	void OnDisable()
	{
		ExteriorLevelGeneratorBehavior.ResetExteriorLevel -= DestroyThisObject;
	}

	void DestroyThisObject()
	{
		// Networked objects are destroyed only by the server, which removes them everywhere, so
		// clients do nothing here. Objects without a NetworkIdentity are destroyed locally after a
		// warning.
		if(GetComponent<NetworkIdentity>() != null)
		{
			if(isServer)
			{
				NetworkServer.Destroy(gameObject);
			}
		}
		else
		{
			Debug.LogWarning("DestroyOnLevelReset was used on an object which " +
			"contained no NetworkIdentityComponent");
			Destroy(gameObject);
		}
	}

}
