/*
 * Holds the host's custom-game settings as UNet SyncVars, each with a Network property that writes
 * through SetSyncVar under its own dirty bit. The customGame hook and OnStartClient carry the flag
 * into CheatCheckerBehavior, and Awake registers the instance with GameControllerBehavior.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The host's custom game settings, synced to every player.
/// </summary>
public class GameSessionOptions : NetworkBehaviour {
	/// <summary>
	/// The hook runs on clients when the synced value changes and must store the value itself, as
	/// SetCustomGame does.
	/// </summary>
	[SyncVar(hook = "SetCustomGame")] public bool customGame;
	[SyncVar] public bool allowMidGameJoining;
	[SyncVar] public bool playersReplaceBots;
	[SyncVar] public bool safeDynamite;
	[SyncVar] public bool startWithBackpack;
	[SyncVar] public float fuelConsumptionModifier = 1f;
	[SyncVar] public int startingTorpedoes;
	[SyncVar] public int startingPlayerHealth;
	[SyncVar] public int startingSubHealth;

	public static bool staticAllowMidgameJoining;
	public static bool staticPlayersReplaceBots;

	void Awake() {
		GameControllerBehavior.gameSessionOptions = this;
	}

	// A player who joins after the toggle gets the synced value, not its hook.
	public override void OnStartClient() {
		base.OnStartClient();
		// The OR-assignment keeps a flag that was already set.
		CheatCheckerBehavior.cheatedOrCustomGame |= customGame;
	}

	void SetCustomGame(bool custom) {
		customGame = custom;
		CheatCheckerBehavior.cheatedOrCustomGame = custom;
	}

	/// <summary>
	/// Resets only the two static copies; the synced fields keep their values.
	/// </summary>
	public static void ClearAllStatics() {
		staticAllowMidgameJoining = false;
		staticPlayersReplaceBots = false;
	}

	/// <summary>
	/// The dirty bits double from 1u to 256u, one per SyncVar in declaration order, so each setter
	/// marks only its own field.
	/// </summary>
	public bool NetworkcustomGame { get { return customGame; } set { SetSyncVar(value, ref customGame, 1u); } }
	public bool NetworkallowMidGameJoining { get { return allowMidGameJoining; } set { SetSyncVar(value, ref allowMidGameJoining, 2u); } }
	public bool NetworkplayersReplaceBots { get { return playersReplaceBots; } set { SetSyncVar(value, ref playersReplaceBots, 4u); } }
	public bool NetworksafeDynamite { get { return safeDynamite; } set { SetSyncVar(value, ref safeDynamite, 8u); } }
	public bool NetworkstartWithBackpack { get { return startWithBackpack; } set { SetSyncVar(value, ref startWithBackpack, 16u); } }
	public float NetworkfuelConsumptionModifier { get { return fuelConsumptionModifier; } set { SetSyncVar(value, ref fuelConsumptionModifier, 32u); } }
	public int NetworkstartingTorpedoes { get { return startingTorpedoes; } set { SetSyncVar(value, ref startingTorpedoes, 64u); } }
	public int NetworkstartingPlayerHealth { get { return startingPlayerHealth; } set { SetSyncVar(value, ref startingPlayerHealth, 128u); } }
	public int NetworkstartingSubHealth { get { return startingSubHealth; } set { SetSyncVar(value, ref startingSubHealth, 256u); } }
}
