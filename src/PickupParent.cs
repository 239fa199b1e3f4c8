using UnityEngine;
using UnityEngine.Networking;

// Base of the pickups: the server picks it up for the first player that touches it.
public class PickupParent : NetworkBehaviour
{
	public bool pickedUp;

	void OnTriggerEnter2D(Collider2D other)
	{
		if (isServer && !pickedUp && other.gameObject.tag == "Player")
		{
			PickUpObject(other.gameObject);
		}
	}

	public virtual void PickUpObject(GameObject playerPickingUp)
	{
		pickedUp = true;
	}

	public void TurnInvisible()
	{
		foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>())
		{
			r.enabled = false;
		}
		foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
		{
			c.enabled = false;
		}
	}
}
