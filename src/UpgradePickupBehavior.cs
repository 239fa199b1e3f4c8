using UnityEngine;

// Base of the submarine upgrade pickups.
public class UpgradePickupBehavior : PickupParent
{
	public GameObject upgradeText;

	protected virtual bool HasUpgrade()
	{
		return false;
	}
}
