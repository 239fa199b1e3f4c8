using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Survives scene loads and loads the scene a game ends into.
/// </summary>
public class MasterRestarterBehavior : MonoBehaviour {
	public static MasterRestarterBehavior singleton;

	void Awake() {
		singleton = this;
		DontDestroyOnLoad(gameObject);
	}

	public void BeginMasterRestart(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}
}
