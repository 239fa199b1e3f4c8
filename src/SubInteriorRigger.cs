using UnityEngine;

// Puts its prefab in its place in the sub's interior; subclasses then mark themselves rigged.
public class SubInteriorRigger : MonoBehaviour {

	public GameObject myPrefab;
	public bool rigged;

	// Nothing else starts the rigging, so the rigger does it once at Start.
	void Start () {
		if (!rigged) {
			RigMyInstantiatedObject();
		}
	}

	public virtual void RigMyInstantiatedObject() {
		GameObject rig = Instantiate(myPrefab, transform.position, transform.rotation);
		rig.transform.parent = transform;
	}
}
