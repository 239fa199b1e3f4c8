/*
 * Loads the saved stats once at start and writes GlobalStats.globalDepth into this object's Text,
 * for example "120 Fathoms".
 */
using UnityEngine;
using UnityEngine.UI;

public class DeepestDepthTextBehavior : MonoBehaviour {

	private Text myText;
	// Use this for initialization
	void Start () {
		GlobalStats.LoadStatData();
		myText = GetComponent<Text>();
		myText.text = GlobalStats.globalDepth.ToString() + " Fathoms";
	}
}
