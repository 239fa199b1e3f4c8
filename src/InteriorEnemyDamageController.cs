using UnityEngine;
using UnityEngine.Networking;

// The enemy's health; its parts forward hits here through DamageOtherBehavior.
public class InteriorEnemyDamageController : NetworkBehaviour, IDamageable {

	[SyncVar]
	public int health = 10;
	CanHitGate canHit;

	// On the server: lowers health, and at 0 destroys the enemy on every machine (once).
	public void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false) {
		if (!isServer || health <= 0) {
			return;
		}
		if (!canHit.Pass(overrideCanHitRef)) {
			return;
		}
		health -= damageRef;
		if (health <= 0) {
			NetworkServer.Destroy(gameObject);
		}
	}
}
