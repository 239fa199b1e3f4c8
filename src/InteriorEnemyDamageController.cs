using UnityEngine;
using UnityEngine.Networking;

// The enemy's health; its parts forward hits here through DamageOtherBehavior.
public class InteriorEnemyDamageController : NetworkBehaviour, IDamageable {

	[SyncVar]
	public int health = 10;
	float canHitTime; // a hit shuts the can-hit gate for about one swing

	// On the server: lowers health, and at 0 destroys the enemy on every machine (once).
	public void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false) {
		if (!isServer || health <= 0) {
			return;
		}
		if (!overrideCanHitRef && Time.time < canHitTime) {
			return;
		}
		canHitTime = Time.time + 0.3f;
		health -= damageRef;
		if (health <= 0) {
			NetworkServer.Destroy(gameObject);
		}
	}
}
