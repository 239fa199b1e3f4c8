using UnityEngine;

public class InteriorEnemyProjectileBehavior : MonoBehaviour {

	public float speed = 5f;
	public int damage = 1;
	// The shooter's vector (InteriorEnemyShootingBehavior): its x, 1 or -1, is the way it flies.
	public Vector3 direction;

	void Update () {
		transform.position = transform.position + new Vector3(direction.x, 0f, 0f) * speed * Time.deltaTime;
	}

	// Hurts the player or bot it touches, then is gone.
	void OnTriggerEnter2D (Collider2D col) {
		if (col.gameObject.tag == "Player" || col.gameObject.tag == "NPCPlayer") {
			IDamageable target = col.gameObject.GetComponent<IDamageable>();
			if (target != null) {
				target.ApplyDamage(damage, true, transform.position, gameObject, false);
			}
			Destroy(gameObject);
		}
	}
}
