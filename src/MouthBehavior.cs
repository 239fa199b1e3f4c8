using UnityEngine;

// The afflictions' effects on the player. Puke, BarnacleSpawn, AncientSick, Madness and TimeSick
// repeat every afflictionInterval while afflicted, until DrownBehavior cancels them by name.
public class MouthBehavior : MonoBehaviour
{
	public bool afflicted;
	public GameObject afflictedHeart; // the player's HUD heart and text, set in the prefab
	public GameObject afflictedUI;
	public int bloodLoss = 3; // max health taken by blood sickness, given back by a cure
	public HealthController myHealthController;
	public MoveCharacter myMoveCharacter;
	public float afflictionInterval = 10f;

	void Hurt(int amount)
	{
		myHealthController.ApplyDamage(amount, true, transform.position, gameObject, false);
	}

	void Slow(float factor)
	{
		myMoveCharacter.speedMultiplier *= factor;
	}

	public void Puke()
	{
		Hurt(1);
		if (afflicted)
		{
			Invoke("Puke", afflictionInterval);
		}
	}

	public void HypothermiaEffect()
	{
		Slow(0.6f);
	}

	public void Curse()
	{
		myHealthController.cursed = true;
		myHealthController.maxHealth--;
	}

	public void BarnacleSpawn()
	{
		Slow(0.9f);
		if (afflicted)
		{
			Invoke("BarnacleSpawn", afflictionInterval);
		}
	}

	public void BloodSick()
	{
		myHealthController.maxHealth -= bloodLoss;
	}

	public void OilSick()
	{
		Slow(0.7f);
	}

	public void JellySick()
	{
		Hurt(-myHealthController.maxHealth);
	}

	public void AncientSick()
	{
		Hurt(1);
		if (afflicted)
		{
			Invoke("AncientSick", afflictionInterval);
		}
	}

	public void HeatSick()
	{
		Slow(0.8f);
	}

	public void Madness()
	{
		myMoveCharacter.speedMultiplier = Random.Range(0.5f, 1f);
		if (afflicted)
		{
			Invoke("Madness", afflictionInterval);
		}
	}

	public void TimeSick()
	{
		Hurt(1);
		if (afflicted)
		{
			Invoke("TimeSick", afflictionInterval);
		}
	}
}
