using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

/// <summary>
/// Survives scene loads and restarts into the scene a game ends into.
/// </summary>
public class MasterRestarterBehavior : MonoBehaviour {
	public static MasterRestarterBehavior singleton;

	void Awake() {
		singleton = this;
		DontDestroyOnLoad(gameObject);
	}

	// The next scene starts with a fresh network manager: this one's OnDestroy clears the statics
	// that would otherwise carry into the next manager.
	public void BeginMasterRestart(string sceneName) {
		if (NetworkManager.singleton != null) {
			Destroy(NetworkManager.singleton.gameObject);
		}
		SceneManager.LoadScene(sceneName);
	}
}
