/*
 * Each frame the weapon checks whether its owner is this client's local player. Only then does it
 * read the mouse and the Attack key, charging while the key is held and calling Action on release.
 * ItemUpdate runs every frame on every copy. Shooting is gated by shootReady, which ResetShoot
 * clears and an Invoke restores after shootCooldown.
 */
using System.Collections.Generic;
using UnityEngine;

// Base of the hand-held weapons: owner, aim, charge, swing and throw readiness.
public class WeaponParent : MonoBehaviour
{
	public GameObject myPlayer;
	public bool isMyPlayer;
	public Vector2 mousePosition;
	public GameObject upperLeft;
	public GameObject lowerRight;
	public GameObject dynamiteThrown;
	public bool shootReady = true;
	public float shootCooldown = 1f;
	public float swingTime = 0.3f;
	public float maxChargeMultiplier = 3f; // holding 1 s adds 1, up to this

	protected HashSet<string> interactableTags;
	float chargeTime;
	bool charging;
	float chargeMultiplier = 1f;
	float swingEnd;

	void Start()
	{
		if (myPlayer == null)
		{
			// With no owner assigned, the root of the hierarchy is taken as the owner.
			myPlayer = transform.root.gameObject;
		}
		interactableTags = SetInteractableObjects();
	}

	void Update()
	{
		isMyPlayer = myPlayer != null && myPlayer == NetworkManagerBehavior.myLocalPlayer;
		if (isMyPlayer)
		{
			mousePosition = Input.mousePosition;
			if (hardInput.GetKey("Attack"))
			{
				charging = true;
				chargeTime += Time.deltaTime;
			}
			else if (charging)
			{
				// Release: the charge is fixed for this swing, then the weapon acts.
				charging = false;
				// E.g. holding for 1.5 s gives 2.5, while holding for 5 s gives 1 + 5 = 6, which
				// is capped at the default maxChargeMultiplier of 3.
				chargeMultiplier = Mathf.Min(1f + chargeTime, maxChargeMultiplier);
				chargeTime = 0f;
				// The swing window starts at release, so IsSwinging stays true for swingTime
				// seconds afterwards.
				swingEnd = Time.time + swingTime;
				Action();
			}
		}
		ItemUpdate();
	}

	public virtual void Action()
	{
	}

	protected virtual void ItemUpdate()
	{
	}

	protected virtual HashSet<string> SetInteractableObjects()
	{
		return new HashSet<string>();
	}

	public virtual ArmInteraction GetArmInteraction()
	{
		return ArmInteraction.swing;
	}

	public float GetChargeMultiplier()
	{
		return chargeMultiplier;
	}

	public bool IsSwinging()
	{
		return Time.time < swingEnd;
	}

	public void ResetShoot()
	{
		shootReady = false;
		Invoke("ShootReady", shootCooldown);
	}

	void ShootReady()
	{
		shootReady = true;
	}

	public bool IsAttachedToSelf(GameObject obj)
	{
		// Walks up from obj through its parents, so the owner itself or anything under it counts
		// as attached.
		for (Transform t = obj.transform; t != null; t = t.parent)
		{
			if (t.gameObject == myPlayer)
			{
				return true;
			}
		}
		return false;
	}
}
