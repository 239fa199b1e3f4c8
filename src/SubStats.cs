/*
 * Publishes itself on Awake as GameControllerBehavior.subStats and holds the submarine's stats;
 * only EMPRechargeUpgrade is a sync var.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SubStats : NetworkBehaviour {

	[SyncVar] public bool EMPRechargeUpgrade;
	public bool duplicatorMod;
	public int numEMPDamageUpgrades;
	public float subEnginePower;
	public int subHealth = 100;
	public float explodeCountdownTimer;
	public bool canCountToExplode;
	public float totalDepthTraveled;

	/// <summary>
	/// Setting through this property marks dirty bit 1 so the value is sent; assigning the field
	/// directly does not mark it.
	/// </summary>
	public bool NetworkEMPRechargeUpgrade { get { return EMPRechargeUpgrade; } set { SetSyncVar (value, ref EMPRechargeUpgrade, 1u); } }

	void Awake () {
		GameControllerBehavior.subStats = this;
	}
}
