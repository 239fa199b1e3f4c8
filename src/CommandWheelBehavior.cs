/*
 * Drives the in-game command wheel. Each action button posts a random canned chat line under the
 * local player's name, then asks the server for a bot task through the local PlayerNetworking,
 * then hides the wheel. The local PlayerStats is found by polling until the local player exists.
 * The wheel registers itself with GameControllerBehavior while it is alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public partial class CommandWheelBehavior : MonoBehaviour {

	/// <summary>
	/// Pools of chat lines for each command, filled in the inspector; one entry is picked at random
	/// each time the matching button is pressed.
	/// </summary>
	[System.Serializable]
	public class CommandWheelMessages {
		public List<string> fixBreaks;
		public List<string> needHeal;
		public List<string> needEMP;
		public List<string> thumbsDown;
		public List<string> thumbsUp;
		public List<string> needTorps;
		public List<string> manWeapons;
		public List<string> fight;
		public List<string> powerUpShields;
		public List<string> powerUpEngine;
		public List<string> powerUpWeapons;
		public List<string> powerUpLights;
		public List<string> powerDownShields;
		public List<string> powerDownEngine;
		public List<string> powerDownWeapons;
		public List<string> powerDownLights;
	}
	public CommandWheelMessages commandWheelMessages;

	public NPC_ControllerBehavior npcController;
	public GameObject myPowerUpWheel;
	public GameObject myPowerDownWheel;

	/// <summary>
	/// Task codes sent to the server with CallCmdRequestBotTask; the compliment and insult buttons
	/// here only post chat and send neither of their codes.
	/// </summary>
	public enum Commands {MoreWeapons, LessWeapons, MoreShields, LessShields, MoreEngines, LessEngines, MoreLights, LessLights, Fight, Repair, Heal, EMP, Reload, ManWeapons, Compliment, Insult};

	void Start () {
		myPowerUpWheel.SetActive (false);
		myPowerDownWheel.SetActive (false);

		npcController = FindObjectOfType<NPC_ControllerBehavior>();

		StartCoroutine(GetPlayerStats());

		GameControllerBehavior.commandWheel = this;
	}

	void OnDestroy() {
		StopAllCoroutines ();
		CancelInvoke ();
		GameControllerBehavior.commandWheel = null;
	}

	PlayerStats myPlayerStats;
	/// <summary>
	/// Checks once per frame until NetworkManagerBehavior.myLocalPlayer exists, then caches its
	/// PlayerStats and ends; until then MakePlayerSay sends messages without a name prefix.
	/// </summary>
	IEnumerator GetPlayerStats() {
		while (true) {
			if (NetworkManagerBehavior.myLocalPlayer != null) {
				myPlayerStats = NetworkManagerBehavior.myLocalPlayer.GetComponent<PlayerStats> ();
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Deactivating the object in CloseCommandWheel stops its running coroutines, so polling
	/// restarts here if the stats were not found before the wheel was last closed.
	/// </summary>
	void OnEnable() {
		myPowerUpWheel.SetActive (false);
		myPowerDownWheel.SetActive (false);

		if (npcController == null) {
			npcController = FindObjectOfType<NPC_ControllerBehavior>();
		}

		if (myPlayerStats == null) {
			StartCoroutine (GetPlayerStats ());
		}
	}

	#region scripting

	public void PowerUpButton() {
		myPowerUpWheel.SetActive (true);
	}
	
	public void ExitSubMenu() {
		myPowerUpWheel.SetActive (false);
		myPowerDownWheel.SetActive (false);
	}

	public void PowerDownButton() {
		myPowerDownWheel.SetActive (true);
	}

	/// <summary>
	/// Each action button keeps the same order: post the chat line, request the bot task, then hide
	/// the wheel.
	/// </summary>
	public void WeaponPowerUpButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerUpWeapons));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.MoreWeapons);
		CloseCommandWheel ();
	}

	public void WeaponPowerDownButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerDownWeapons));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.LessWeapons);
		CloseCommandWheel ();
	}

	public void EnginePowerUpButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerUpEngine));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.MoreEngines);
		CloseCommandWheel ();
	}

	public void EnginePowerDownButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerDownEngine));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.LessEngines);
		CloseCommandWheel ();
	}

	public void ShieldPowerUpButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerUpShields));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.MoreShields);
		CloseCommandWheel ();
	}

	public void ShieldPowerDownButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerDownShields));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.LessShields);
		CloseCommandWheel ();
	}

	public void LightsPowerUpButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerUpLights));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.MoreLights);
		CloseCommandWheel ();
	}

	public void LightsPowerDownButton() {
		MakePlayerSay (GetMessageString (commandWheelMessages.powerDownLights));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.LessLights);
		CloseCommandWheel ();
	}

	public void FloodButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.fixBreaks));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.Repair);
		CloseCommandWheel ();
	}

	public void HealButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.needHeal));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.Heal);
		CloseCommandWheel ();
	}

	public void EMPButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.needEMP));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.EMP);
		CloseCommandWheel ();
	}

	public void InsultButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.thumbsDown));
		CloseCommandWheel ();
	}

	/// <summary>
	/// Same steps as the other actions, except that the reload request is sent before the chat
	/// line.
	/// </summary>
	public void TorpsButton() {
		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.Reload);

		MakePlayerSay (GetMessageString (commandWheelMessages.needTorps));

		CloseCommandWheel ();
	}

	public void WeaponsButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.manWeapons));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.ManWeapons);
		CloseCommandWheel ();
	}

	public void ComplimentButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.thumbsUp));
		CloseCommandWheel ();
	}

	public void FightButton() {
		MakePlayerSay (GetMessageString(commandWheelMessages.fight));

		NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestBotTask (Commands.Fight);
		CloseCommandWheel ();
	}

	/// <summary>
	/// Hides the whole wheel, which also stops its coroutines and makes the next opening run
	/// OnEnable.
	/// </summary>
	public void CloseCommandWheel() {
		gameObject.SetActive (false);
	}

	#endregion

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so with three lines the index is 0, 1
	/// or 2; an empty list yields an empty string.
	/// </summary>
	string GetMessageString(List<string> list) {
		if (list.Count == 0) {
			return string.Empty;
		}

		int idx = Random.Range (0, list.Count);
		return list [idx];
	}

	/// <summary>
	/// Prefixes the message with the local player's name and sends it as a PLAYER chat message
	/// tagged with the local player's instance ID.
	/// </summary>
	void MakePlayerSay(string message) {
		// A name that is empty or made only of spaces is replaced by the Steam persona name, and
		// the new name is stored back into PlayerStats.
		if (myPlayerStats != null && (myPlayerStats.player_name == string.Empty || myPlayerStats.player_name.Replace (" ", string.Empty) == string.Empty)) {
			CSteamID mySteamID = SteamUser.GetSteamID ();
			myPlayerStats.player_name = SteamFriends.GetFriendPersonaName (mySteamID);
		}

		// The send check below tests the unprefixed text: an empty message gives IndexOf -1
		// against Length - 1 = -1, so nothing is sent, and neither is "Go:", whose colon is last.
		string completeMessage = message;
		string messageToNet = completeMessage;

		if (myPlayerStats != null) {
			// "Nameless" is used only when the Steam lookup also returned an empty name.
			messageToNet = (myPlayerStats.player_name == string.Empty ? "Nameless" : myPlayerStats.player_name) + ": " + completeMessage;
		}

		//if the message isn't only composed of the player name/colon, send it.
		if (completeMessage.IndexOf (':') < completeMessage.Length - 1) {
			// A player's message, tagged with the local player's instance id.
			NetworkManagerBehavior.myPlayerNetworking.CallCmdCreateMessage (messageToNet, (int)PlayerNetworking.ChatMessageType.PLAYER, NetworkManagerBehavior.myLocalPlayer.GetInstanceID());
		}
	}

}
