/*
 * Implements IDamageable by passing every ApplyDamage call, with its arguments unchanged, to the
 * assigned InteriorEnemyDamageController, so damage to this object counts against that controller.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DamageOtherBehavior : MonoBehaviour, IDamageable {

	public InteriorEnemyDamageController otherDamageController;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false)
	{
        otherDamageController.ApplyDamage(damageRef, isMyPlayerRef, locationRef, damageSourceRef, overrideCanHitRef);
	}
}
