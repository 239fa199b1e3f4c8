/*
 * Damage elixir pickup: PickUpObject runs the base pickup and then a ClientRpc, which hides the
 * elixir on every client. Only the picking player's own client adds the boost, reports the potion
 * and requests the object's destruction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DamageElixirBehavior : PickupParent {

	public int damageBoostAmount;


	string sideEffectText;
	public override void PickUpObject(GameObject playerPickingUp)
	{
		base.PickUpObject(playerPickingUp);
		RpcPickUpElixir(playerPickingUp);
	}


	[ClientRpc]
	void RpcPickUpElixir(GameObject playerPickingUp)
	{
		pickedUp = true;
		TurnInvisible();
		if(NetworkManagerBehavior.myLocalPlayer != null && playerPickingUp == NetworkManagerBehavior.myLocalPlayer)
		{
			RepairBoost();
			ShowText();
		}
	}

	public void RepairBoost()
	{
		PlayerNetworking myPlayer = NetworkManagerBehavior.myPlayerNetworking;

		// The boost accumulates in a static, so two elixirs of 5 give 10.
		GlobalStats.damageBooster += damageBoostAmount;

		myPlayer.CallCmdRequestAddPotionToXPHandler();
		myPlayer.CallCmdRequestDestroyObject(gameObject);
	}


	public void ShowText()
	{
		GameObject textObject = GameObject.Find("BoostText");
		textObject.GetComponent<Animator>().SetTrigger("Enable");
		textObject.GetComponent<Text>().text = "Damage Up!";
	}

}
