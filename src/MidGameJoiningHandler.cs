using UnityEngine;

/// <summary>
/// State of a join into a game already under way: the client waits for the host's ready.
/// </summary>
public class MidGameJoiningHandler : MonoBehaviour {
	public static MidGameJoiningHandler singleton;
	public static bool readyToJoin;
	public static bool keepCurtainsClosed;
	public bool joiningMidgame;

	void Awake() {
		singleton = this;
	}
}
