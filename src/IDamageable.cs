using UnityEngine;

// Anything that weapons, enemies and drowning can hurt (a negative amount heals or repairs).
public interface IDamageable
{
	void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false);
}
