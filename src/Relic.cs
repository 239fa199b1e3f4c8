using UnityEngine;

// A relic; whether it is unlocked is kept in the saved data.
public class Relic {

	readonly string key;

	public Relic (RelicsController.RELICS relic) {
		key = "relic_" + relic;
	}

	public bool unlocked {
		get { return PlayerPrefs.GetInt (key, 0) == 1; }
		set { PlayerPrefs.SetInt (key, value ? 1 : 0); PlayerPrefs.Save (); }
	}
}
