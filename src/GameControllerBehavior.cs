/*
 * Static references shared across the game and read through the class name; nothing here resets
 * them, so a value outlives scene loads until it is overwritten.
 */
using UnityEngine;

/// <summary>
/// Holds the scene's singletons; each registers itself in its own Awake.
/// </summary>
public class GameControllerBehavior : MonoBehaviour {
	public static AIDirectorBehavior AIDM;
	public static bool canEarnDiseaseCheevo;
	public static GameObject cannon;
	public static GameObject caveSubmarine;
	public static CommandWheelBehavior commandWheel;
	public static CreditsCanvasBehavior credits;
	public static ExteriorLevelGeneratorBehavior exteriorLevelGenerator;
	public static GameSessionOptions gameSessionOptions;
	public static SubmarineHatchBehavior hatchBehavior;
	public static GameObject subInteriorRoot;
	public static GameObject submarine;
	public static SubStats subStats;
	public static XPHandler xpHandler;
}
