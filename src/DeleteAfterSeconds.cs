/*
 * Removes its object after the set seconds: a local Destroy when not networked, otherwise a
 * destroy request sent only when the local player is the server.
 */
using UnityEngine;

public class DeleteAfterSeconds : MonoBehaviour {

	public float seconds;
	public bool networked = false;
	void Start () {
		Invoke("Destroy", seconds);
	}

	void Destroy()
	{
		if(!networked)
		{
			Destroy(gameObject);
		}
		else if(NetworkManagerBehavior.myPlayerNetworking.isServer)
		{
			NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestDestroyObject(this.gameObject);
		}
	}
}
