using UnityEngine;
using UnityEngine.Networking;

// The swimmer's ground sibling: retargets the closest crew member and, once aggroed, walks to its target.
public class InteriorEnemyWalkerBehavior : NetworkBehaviour {

	public float walkSpeed = 2f;
	public float sightDistance = 10f;
	public float targetUpdateTime = 1f;
	public float stallTime = 1f;
	[SyncVar]
	public bool aggroed;
	public GameObject myTarget;

	public bool Networkaggroed { get { return aggroed; } set { SetSyncVar(value, ref aggroed, 1u); } }

	void Start () {
		Invoke("TargetUpdate", targetUpdateTime);
	}

	void OnDisable () {
		CancelInvoke();
	}

	void Update () {
		// As the swimmer: no target means itself (CivilizationAggro sends such a walker to the sub).
		if (myTarget == null) {
			myTarget = gameObject;
		}
		if (aggroed) {
			float targetX = myTarget.transform.position.x;
			Vector3 scale = transform.localScale;
			// A negative x scale faces right, as InteriorEnemyShootingBehavior reads it.
			if (targetX != transform.position.x) {
				transform.localScale = new Vector3(targetX > transform.position.x ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x), scale.y, scale.z);
			}
			transform.position = Vector3.MoveTowards(transform.position, new Vector3(targetX, transform.position.y, transform.position.z), walkSpeed * Time.deltaTime);
		}
	}

	void TargetUpdate () {
		GameObject closest = null;
		float distance = sightDistance * sightDistance;
		foreach (GameObject go in NetworkManagerBehavior.crewMembers) {
			float curDistance = (go.transform.position - transform.position).sqrMagnitude;
			if (curDistance < distance) {
				closest = go;
				distance = curDistance;
			}
		}
		myTarget = closest;
		Invoke("TargetUpdate", targetUpdateTime);
	}
}
