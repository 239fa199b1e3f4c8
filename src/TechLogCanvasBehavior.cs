using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one technical message at a time, for a number of seconds.
/// </summary>
public class TechLogCanvasBehavior : MonoBehaviour {
	static TechLogCanvasBehavior instance;
	Text logText;
	float timeLeft;

	void Awake() {
		instance = this;
		logText = GetComponentInChildren<Text>();
	}

	// Also called from the alternate address source's network thread, so it only sets fields; Update clears the text.
	public static void SetDisplayString(string text, int displayTime = 120) {
		if (instance == null) {
			Debug.Log("Tech log: " + text);
			return;
		}
		instance.logText.text = text;
		instance.timeLeft = displayTime;
	}

	void Update() {
		if (timeLeft > 0f) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f) {
				logText.text = string.Empty;
			}
		}
	}
}
