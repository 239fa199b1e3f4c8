using UnityEngine;

/// <summary>
/// Analytics events; the service is not part of this build, so each is only logged.
/// </summary>
public static class InsightsLogger {
	public static void SendCreatedGame(bool online) {
		Debug.Log("Insights: created game, online " + online);
	}

	public static void SendSuccessfulConnect(bool online) {
		Debug.Log("Insights: connected, online " + online);
	}

	public static void SendFailedToConnect(string reason, bool LANGame) {
		Debug.Log("Insights: failed to connect (" + reason + "), LAN " + LANGame);
	}

	public static void SendDisconnected() {
		Debug.Log("Insights: disconnected");
	}

	public static void SendGameEnded(string waterType, int depth, int crewCount) {
		Debug.Log("Insights: game ended in " + waterType + " at depth " + depth + " with crew " + crewCount);
	}
}
