using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Steam lobby of an online game, kept in process: its name, password and data.
/// </summary>
public class TeldavikSteamLobbyAttempt : MonoBehaviour {
	public static TeldavikSteamLobbyAttempt singleton;
	public static string lobbyName;
	public static string lobbyPassword;

	// Raised once a joiner has the host's details in NetworkManagerBehavior's host fields (true: wait for a mid-game ready).
	public static event Action<bool> OnMatchDataReady;

	// Lobby data
	public bool customGame;
	public string currentScene;
	public string submarineScene;

	void Awake() {
		singleton = this;
	}

	public void ChangeLobbyCustomGameStatus(bool isCustomGame) {
		customGame = isCustomGame;
	}

	// The host's scene as synced for the players (it is set before a scene change).
	public void HostWriteCurrentScenes() {
		currentScene = SubmarineInteriorLoaderBehavior.singleton != null ? SubmarineInteriorLoaderBehavior.singleton.HostCurrentSceneSynced : SceneManager.GetActiveScene().name;
		submarineScene = SubmarineInteriorLoaderBehavior.selectedSubmarineScene;
	}
}
