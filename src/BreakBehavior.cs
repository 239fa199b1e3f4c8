using UnityEngine;

// A breach in the sub: repairs (pliers) wear its health down; at 0 it is fixed and removed everywhere.
public class BreakBehavior : MonoBehaviour, IDamageable
{
	public int health = 60;
	public bool hasTentacle;
	CanHitGate canHit;

	public void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false)
	{
		if (!canHit.Pass(overrideCanHitRef))
		{
			return;
		}
		health -= damageRef;
		if (health <= 0)
		{
			NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestDestroyObject(gameObject);
		}
	}
}
