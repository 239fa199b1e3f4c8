/*
 * Each frame, flags whether any collider on collisionLayer overlaps a circle of the given radius
 * around this object.
 */
using UnityEngine;

public class CrouchCheckBehavior : MonoBehaviour {
	public bool inCollision;
	public LayerMask collisionLayer;

	public float radius = 0.11f;

	public void Update () {
		Collider2D[] colls = Physics2D.OverlapCircleAll (transform.position, radius, collisionLayer);

		inCollision = colls.Length != 0;
	}
}
