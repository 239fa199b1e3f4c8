/*
 * Connects the custom game options panel to the shared session options: each toggle and slider
 * callback writes its value into GameControllerBehavior.gameSessionOptions when that object
 * exists. On enable, a coroutine waits for the local player and the options, then records whether
 * this player is the server. Update uses that record every frame to lock the controls for other
 * players. The main toggle flips the static cheatedOrCustomGame flag, locks or unlocks the listed
 * elements to match, and copies the flag into the options and, when Steam is running, into the
 * lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class CustomGameOptionsPanelBehavior : MonoBehaviour {

	public Toggle toggle;
	public Toggle midgameToggle;
	public Toggle botPlayerToggle;
	public Toggle safeDynamiteToggle;
	public Toggle startWithBackpacksToggle;
	/// <summary>
	/// The slider handlers index this list directly, so it needs at least four elements in this
	/// order; Toggled and Update act on every element.
	/// </summary>
	public List<GameObject> interactableElements; // 0 fuel, 1 ammo, 2 health, 3 hull sliders
	/// <summary>
	/// Starts false and only DetermineIfServer sets it true; Update reads it each frame.
	/// </summary>
	bool isServerOrig = false;

	// Use this for initialization
	void Start () {
		
	}

	private void OnEnable()
	{
		StartCoroutine(DetermineIfServer());
	}

	private void Update()
	{
		// The toggle locks sit inside the loop, so with an empty list a non-server's toggles are
		// left as they are. Sliders are only ever locked here; unlocking them happens in Toggled.
		foreach(GameObject element in interactableElements)
		{
			if (!isServerOrig)
			{
				Slider slider = element.GetComponent<Slider>();
				if(slider != null)
				{
					slider.interactable = false;
				}
				toggle.interactable = false;
				midgameToggle.interactable = false;
				botPlayerToggle.interactable = false;

			}
		}
		if (isServerOrig)
		{
			toggle.interactable = true;
			midgameToggle.interactable = true;
			botPlayerToggle.interactable = true;
		}
	}


	public void Toggled(bool state)
	{
		// Inverting the static flag makes each call flip custom-game mode regardless of state;
		// with the flag false, the controls are unlocked and the flag becomes true.
		bool setInteractables = !CheatCheckerBehavior.cheatedOrCustomGame;

		foreach(GameObject element in interactableElements)
		{
			Slider slider = element.GetComponent<Slider>();
			if(slider != null)
			{
				slider.interactable = setInteractables;
			}

			Toggle currentToggle = element.GetComponent<Toggle>();
			if(currentToggle != null)
			{
				currentToggle.interactable = setInteractables;
			}
		}

		// The controls above change in either case, but the flag and the lobby are only updated
		// once session options exist.
		if(GameControllerBehavior.gameSessionOptions != null)
		{
			GameControllerBehavior.gameSessionOptions.NetworkcustomGame = setInteractables;
			CheatCheckerBehavior.cheatedOrCustomGame = setInteractables;

			//in Steam lobby, change public/private game status to reflect that.
			if(SteamManager.Initialized)
			{
				TeldavikSteamLobbyAttempt.singleton.ChangeLobbyCustomGameStatus(CheatCheckerBehavior.cheatedOrCustomGame);
			}
		}
	}


	public void MidgameJoinToggle(bool state)
	{
		if(GameControllerBehavior.gameSessionOptions != null)
		{
			// The synced value is flipped from the current field, and the static is then copied
			// from the field as it stands after the write.
			GameControllerBehavior.gameSessionOptions.NetworkallowMidGameJoining = !GameControllerBehavior.gameSessionOptions.allowMidGameJoining;
			GameSessionOptions.staticAllowMidgameJoining = GameControllerBehavior.gameSessionOptions.allowMidGameJoining;
		}
	}

	public void PlayerReplaceBotToggle(bool state)
	{
		if(GameControllerBehavior.gameSessionOptions != null)
		{
			GameControllerBehavior.gameSessionOptions.NetworkplayersReplaceBots = !GameControllerBehavior.gameSessionOptions.playersReplaceBots;
			GameSessionOptions.staticPlayersReplaceBots = GameControllerBehavior.gameSessionOptions.playersReplaceBots;
		}
	}

	public void FuelSlider()
	{
		GameObject myObject = interactableElements[0];
		Slider mySlider = myObject.GetComponent<Slider>();
		Text text = myObject.GetComponentInChildren<Text>();
		text.text = mySlider.value.ToString() + "%";

		if(GameControllerBehavior.gameSessionOptions != null)
		{
			// Stored as a fraction: a slider at 150 shows 150% and sets the modifier to 1.5.
			GameControllerBehavior.gameSessionOptions.NetworkfuelConsumptionModifier = mySlider.value / 100;
		}
	}

	public void AmmoSlider()
	{
		GameObject myObject = interactableElements[1];
		Slider mySlider = myObject.GetComponent<Slider>();
		Text text = myObject.GetComponentInChildren<Text>();
		text.text = mySlider.value.ToString();

		if(GameControllerBehavior.gameSessionOptions != null)
		{
			// The cast truncates, so a slider value of 3.7 becomes 3 torpedoes.
			GameControllerBehavior.gameSessionOptions.NetworkstartingTorpedoes = (int)mySlider.value;
		}
	}


	public void HealthSlider()
	{
		GameObject myObject = interactableElements[2];
		Slider mySlider = myObject.GetComponent<Slider>();
		Text text = myObject.GetComponentInChildren<Text>();
		text.text = mySlider.value.ToString();
	
		if(GameControllerBehavior.gameSessionOptions != null)
		{
			GameControllerBehavior.gameSessionOptions.NetworkstartingPlayerHealth = (int)mySlider.value;
		}	
	}


	public void HullSlider()
	{
		GameObject myObject = interactableElements[3];
		Slider mySlider = myObject.GetComponent<Slider>();
		Text text = myObject.GetComponentInChildren<Text>();
		text.text = mySlider.value.ToString();		

		if(GameControllerBehavior.gameSessionOptions != null)
		{
			GameControllerBehavior.gameSessionOptions.NetworkstartingSubHealth = (int)mySlider.value;	
		}	
	}


	public void ToggleSafeDynamite(bool state)
	{
		if(GameControllerBehavior.gameSessionOptions != null)
		{
			GameControllerBehavior.gameSessionOptions.NetworksafeDynamite = safeDynamiteToggle.isOn;
			Debug.Log("Changed custom game setting. Safe dynamite is " + safeDynamiteToggle.isOn);
		}
	}
	public void ToggleStartWithBackpacks(bool state)
	{
		if(GameControllerBehavior.gameSessionOptions != null)
		{
			GameControllerBehavior.gameSessionOptions.NetworkstartWithBackpack = startWithBackpacksToggle.isOn;
			Debug.Log("Changed custom game setting. Start with backpack is " + startWithBackpacksToggle.isOn);
		}
	}



	IEnumerator DetermineIfServer()
	{
		// Waits one frame at a time until both references exist, so isServerOrig cannot become
		// true before then.
		while(NetworkManagerBehavior.myPlayerNetworking == null)
		{
			yield return null;
		}
		while(GameControllerBehavior.gameSessionOptions == null)
		{
			yield return null;
		}

		if(NetworkManagerBehavior.myPlayerNetworking.isServer)
		{
			isServerOrig = true;
		}
	}
}
