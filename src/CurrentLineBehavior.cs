/*
 * A trigger area that, on entry and every frame while overlapping, steers each non-kinematic
 * rigidbody toward a fixed velocity set by parentAngle.
 */
using UnityEngine;

public partial class CurrentLineBehavior : MonoBehaviour {

	public float parentAngle;

	public float pushVel = 15f;
	private Vector2 normPushDir;

	void OnTriggerEnter2D(Collider2D collision) {
		Rigidbody2D rb = collision.attachedRigidbody;

		if (rb != null) {
			if (rb.isKinematic == false) {
				PushRigidbody (rb);
			}
		}
	}

	void OnTriggerStay2D(Collider2D collision) {
		Rigidbody2D rb = collision.attachedRigidbody;

		if (rb != null) {
			if (rb.isKinematic == false) {
				PushRigidbody (rb);
			}
		}
	}

	/// <summary>
	/// Direction is parentAngle minus 90 degrees, so 90 gives (1, 0) times 15; at 60 fps the blend
	/// factor is 0.01, moving the velocity 1% toward that goal each frame.
	/// </summary>
	void PushRigidbody(Rigidbody2D rb) {
		float pushDirX = Mathf.Cos (Mathf.Deg2Rad * (parentAngle - 90f));
		float pushDirY = Mathf.Sin (Mathf.Deg2Rad * (parentAngle - 90f));

		normPushDir = new Vector2 (pushDirX, pushDirY);

		Vector2 goalVel = normPushDir * pushVel;

		rb.velocity = Vector2.Lerp (rb.velocity, goalVel, 0.01f * Time.deltaTime * 60f);
	}
}
