/*
 * GrabLeaderboardEntries starts a coroutine that shows a loading message, sends a GET to
 * leaderboardURL, and then shows either an error message or the response body.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

// Shows the leaderboard entries fetched from the leaderboard's web service.
public class LeaderboardWindowBehavior : MonoBehaviour {

	public string leaderboardURL;
	public Text entriesText;

	public void GrabLeaderboardEntries () {
		StartCoroutine (FetchEntries ());
	}

	IEnumerator FetchEntries () {
		entriesText.text = "Loading...";
		UnityWebRequest web = UnityWebRequest.Get (leaderboardURL);
		yield return web.Send ();
		// Only a network failure shows the error message; an HTTP error status still shows
		// whatever body came back.
		if (web.isNetworkError) {
			entriesText.text = "Could not fetch the leaderboard.";
		} else {
			// The raw downloaded bytes are decoded as UTF-8 and shown as-is.
			entriesText.text = Encoding.UTF8.GetString (web.downloadHandler.data);
		}
	}
}
