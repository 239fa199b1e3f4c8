using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AIDirectorBehavior : MonoBehaviour {

	// Ints, so DrownBehavior's cases 1-10 and PortholeLightBehavior's names read the same currentWaterType.
	public static class WaterType {
		public const int Undefined = 0, Atlantic = 1, Arctic = 2, Storms = 3, Dark = 4, Barnacled = 5,
			Volcanic = 6, Jellyfish = 7, Giger = 8, Prehistoric = 9, End = 10;
	}

	public static bool inCave;

	public int currentWaterType;
	// Levels (ExteriorLevelGeneratorBehavior.arrayPosition) that still get a cave.
	public List<int> caveLevels = new List<int>();

	[Header("Cave prefabs")]
	public GameObject cavePrefab;
	public GameObject bossCavePrefab;
	public GameObject crabShackPrefab;

	void Awake () {
		GameControllerBehavior.AIDM = this;
	}

	// Server only (CaveSpawnPointBehavior checks): spawns the type's cave for everyone.
	public void SpawnCave(Vector3 position, float zRotation, CaveBehavior.CaveType type) {
		GameObject prefab = cavePrefab;
		if (type == CaveBehavior.CaveType.BOSS) {
			prefab = bossCavePrefab;
		} else if (type == CaveBehavior.CaveType.CRABSHACK) {
			prefab = crabShackPrefab;
		}
		GameObject cave = Instantiate(prefab, position, Quaternion.Euler(0, 0, zRotation));
		NetworkServer.Spawn(cave);
	}

	// One cave a level: the current level, just given one, needs no other.
	public void ResetNeedForCaveSpawn() {
		caveLevels.Remove(GameControllerBehavior.exteriorLevelGenerator.arrayPosition);
	}
}
