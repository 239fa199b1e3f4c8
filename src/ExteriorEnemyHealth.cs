using UnityEngine;
using UnityEngine.Networking;

public class ExteriorEnemyHealth : MonoBehaviour {

	public float health = 10f;
	public bool isBoss;
	public bool ignoreEMP;

	// Holds no statics; called with the others at game end.
	public static void ClearAllStatics() {
	}

	// On the server: lowers health, and at 0 destroys the enemy on every machine (once).
	public void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false) {
		if (!NetworkServer.active || health <= 0) {
			return;
		}
		health -= damageRef;
		if (health <= 0) {
			NetworkServer.Destroy(gameObject);
		}
	}
}
