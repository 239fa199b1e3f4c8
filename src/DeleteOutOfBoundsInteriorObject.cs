/*
 * On the server, checks every frame whether the object has left the allowed interior area and, if
 * so, destroys it over the network.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class DeleteOutOfBoundsInteriorObject : NetworkBehaviour {

	
	public override void OnStartServer()
	{
		base.OnStartServer();
		StartCoroutine(CheckForDeleteObjectOutsideBounds());
	}
	IEnumerator CheckForDeleteObjectOutsideBounds()
	{
		while(isServer)
		{
			// Because && binds tighter than ||, the destroyed bands are y above 400, y strictly
			// between 5 and 80, y below -15, or x beyond 150 either way; y 50 is destroyed, while
			// y 0 and y 100 stay.
			if(transform.position.y > 400f)
			{
				NetworkServer.Destroy(gameObject);
			}
			else if(transform.position.y < 80 && transform.position.y > 5
			|| transform.position.y < -15)
			{
				NetworkServer.Destroy(gameObject);
			}
			if(transform.position.x > 150f || transform.position.x < -150f)
			{
				NetworkServer.Destroy(gameObject);
			}
			yield return null;
		}
	}
}
