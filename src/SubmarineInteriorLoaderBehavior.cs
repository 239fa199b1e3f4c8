using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads the chosen submarine's interior; keeps the host's scene and the diplomat achievement state.
/// </summary>
public class SubmarineInteriorLoaderBehavior : NetworkBehaviour {
	public static SubmarineInteriorLoaderBehavior singleton;
	public static string selectedSubmarineScene;

	public bool hostHitStart;
	// Cleared for the whole run once any townsperson turns hostile.
	[SyncVar] public bool canEarnDiplomatCheevo = true;
	[SyncVar] public string HostCurrentSceneSynced;

	void Awake() {
		singleton = this;
	}

	public bool NetworkcanEarnDiplomatCheevo { get { return canEarnDiplomatCheevo; } set { SetSyncVar(value, ref canEarnDiplomatCheevo, 1u); } }
	public string NetworkHostCurrentSceneSynced { get { return HostCurrentSceneSynced; } set { SetSyncVar(value, ref HostCurrentSceneSynced, 2u); } }
}
