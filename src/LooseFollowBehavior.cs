using UnityEngine;

// Drifts after its target (the submarine when none is set), bobbing up and down while oscillate is on.
public class LooseFollowBehavior : MonoBehaviour {

	public Transform target;
	public float followSpeed = 1f;
	public bool oscillate = true;
	public float oscillateHeight = 1f;
	public float oscillateSpeed = 1f;

	void Update () {
		if (target == null && GameControllerBehavior.submarine != null) {
			target = GameControllerBehavior.submarine.transform;
		}
		if (target == null) {
			return;
		}
		Vector3 goal = new Vector3(target.position.x, target.position.y, transform.position.z);
		if (oscillate) {
			goal = goal + new Vector3(0f, Mathf.Sin(Time.time * oscillateSpeed) * oscillateHeight, 0f);
		}
		transform.position = Vector3.Lerp(transform.position, goal, Time.deltaTime * followSpeed);
	}
}
