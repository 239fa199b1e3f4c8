using UnityEngine;

// Anything that weapons, enemies and drowning can hurt (a negative amount heals or repairs).
public interface IDamageable
{
	void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false);
}

// The can-hit gate a damageable keeps: a hit shuts it for about one swing, unless the hit overrides it.
public struct CanHitGate
{
	float openTime;

	public bool Pass(bool overrideCanHit)
	{
		if (!overrideCanHit && Time.time < openTime)
		{
			return false;
		}
		openTime = Time.time + 0.3f;
		return true;
	}
}
