/*
 * Ties the object to game lifecycle events: on game over the server destroys it across the
 * network, and on game end each instance destroys its local copy directly.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DestroyOnGameOver : NetworkBehaviour {

	// Use this for initialization
	void Start () {
		NetworkManagerBehavior.OnGameOver += DestroyOverNetwork;
		NetworkManagerBehavior.OnGameEnd += DestroyHard;
	}

	void OnDisable()
	{
		NetworkManagerBehavior.OnGameOver -= DestroyOverNetwork;
		NetworkManagerBehavior.OnGameEnd -= DestroyHard;
	}

	void DestroyOverNetwork()
	{
		if(isServer)
		{
			NetworkServer.Destroy(gameObject);
		}
	}

	void DestroyHard()
	{
		Destroy(gameObject);
	}
}
