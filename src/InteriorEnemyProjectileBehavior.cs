using UnityEngine;

public class InteriorEnemyProjectileBehavior : MonoBehaviour {

	public float speed = 5f;
	// The shooter's vector (InteriorEnemyShootingBehavior): its x, 1 or -1, is the way it flies.
	public Vector3 direction;

	void Update () {
		transform.position = transform.position + new Vector3(direction.x, 0f, 0f) * speed * Time.deltaTime;
	}
}
