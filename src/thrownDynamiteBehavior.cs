using System.Collections.Generic;
using UnityEngine;

// Thrown dynamite: flies toward the aim point, and when its fuse burns down hurts what is around it.
public class thrownDynamiteBehavior : MonoBehaviour
{
	public GameObject myPlayer;
	public bool isMyPlayer;
	public float throwSpeed = 8f;
	public float fuseTime = 2f;
	public float blastRadius = 2f;
	public int damage = 5;

	void Start()
	{
		Invoke("Explode", fuseTime);
	}

	// aim is a world point; the dynamite starts where it was thrown, so every machine computes the same push.
	public void AddForce(Vector2 aim)
	{
		GetComponent<Rigidbody2D>().velocity = ((Vector3)aim - transform.position).normalized * throwSpeed;
	}

	// Only the thrower's copy deals the blast, to players through the network command; every copy goes.
	void Explode()
	{
		if (isMyPlayer)
		{
			bool safe = GameControllerBehavior.gameSessionOptions != null && GameControllerBehavior.gameSessionOptions.safeDynamite;
			List<IDamageable> hit = new List<IDamageable>();
			foreach (Collider2D coll in Physics2D.OverlapCircleAll(transform.position, blastRadius))
			{
				if (safe && (coll.gameObject.tag == "Player" || coll.gameObject.tag == "NPCPlayer"))
				{
					continue;
				}
				IDamageable damageable = coll.GetComponent<IDamageable>();
				if (damageable == null || hit.Contains(damageable))
				{
					continue;
				}
				hit.Add(damageable);
				if (coll.gameObject.tag == "Player")
				{
					NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestApplyDamagePlayer(coll.gameObject, damage, true, false);
				}
				else
				{
					damageable.ApplyDamage(damage, true, transform.position, gameObject, false);
				}
			}
		}
		Destroy(gameObject);
	}
}
