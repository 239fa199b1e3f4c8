using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one technical message at a time, for a number of seconds.
/// </summary>
public class TechLogCanvasBehavior : MonoBehaviour {
	static TechLogCanvasBehavior instance;
	Text logText;

	void Awake() {
		instance = this;
		logText = GetComponentInChildren<Text>();
	}

	public static void SetDisplayString(string text, int displayTime = 120) {
		if (instance == null) {
			Debug.Log("Tech log: " + text);
			return;
		}
		instance.logText.text = text;
		instance.CancelInvoke("ClearText");
		instance.Invoke("ClearText", displayTime);
	}

	void ClearText() {
		logText.text = string.Empty;
	}
}
