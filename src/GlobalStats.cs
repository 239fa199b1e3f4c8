using UnityEngine;

// Stats of the player: the depth record is saved; the boosters last one game.
public static class GlobalStats {

	public enum WaterType { Frozen, Atlantic, Infected, Dark, Aurelian, Mechanical, Meteor, Prehistoric, Cursed, Volcanic }

	public static bool applicationIsQuitting;

	public static int globalDepth;

	public static float breathBooster;
	public static int damageBooster;
	public static int healthBooster;
	public static int repairBooster;

	public static void LoadStatData () {
		globalDepth = PlayerPrefs.GetInt ("globalDepth", 0);
	}

	public static void SaveStatData () {
		// This run's depth becomes the record when it went deeper.
		if (GameControllerBehavior.subStats != null && GameControllerBehavior.subStats.totalDepthTraveled > globalDepth) {
			globalDepth = (int)GameControllerBehavior.subStats.totalDepthTraveled;
		}
		PlayerPrefs.SetInt ("globalDepth", globalDepth);
		PlayerPrefs.Save ();
	}

	public static void DeleteStatData () {
		globalDepth = 0;
		PlayerPrefs.DeleteKey ("globalDepth");
		PlayerPrefs.DeleteKey ("rank");
		PlayerPrefs.Save ();
	}

	// The rank is the depth record (the leaderboard's score).
	public static void SaveRank () {
		PlayerPrefs.SetInt ("rank", globalDepth);
		PlayerPrefs.Save ();
	}

	public static void ResetAllGameSpecificStatics () {
		breathBooster = 0;
		damageBooster = 0;
		healthBooster = 0;
		repairBooster = 0;
	}
}
