using UnityEngine;
using UnityEngine.Networking;

// A player's health. Positive damage hurts, negative heals up to the boosted max.
public class HealthController : MonoBehaviour, IDamageable
{
	public int maxHealth = 10;
	public int playerHealth;
	public bool cursed; // a cursed player cannot be healed
	CanHitGate canHit;

	public int playerHealthActual
	{
		get { return Mathf.Clamp(playerHealth, 0, maxHealth + GlobalStats.healthBooster); }
	}

	void Awake()
	{
		playerHealth = maxHealth + GlobalStats.healthBooster;
	}

	public void ApplyDamage(int damageRef, bool isMyPlayerRef, Vector3 locationRef, GameObject damageSourceRef, bool overrideCanHitRef = false)
	{
		if (playerHealth <= 0 || (damageRef < 0 && cursed))
		{
			return;
		}
		if (!canHit.Pass(overrideCanHitRef))
		{
			return;
		}
		playerHealth = Mathf.Max(playerHealth - damageRef, 0);
		if (damageRef < 0)
		{
			playerHealth = Mathf.Min(playerHealth, maxHealth + GlobalStats.healthBooster);
		}
		// The server counts each crew member's death once, for the game-over check.
		if (playerHealth == 0 && NetworkServer.active)
		{
			NetworkManagerBehavior.numPlayersDead++;
		}
	}
}
