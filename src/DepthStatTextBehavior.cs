using UnityEngine;
using UnityEngine.UI;

public class DepthStatTextBehavior : MonoBehaviour {

	private Text myText;
	// Use this for initialization
	void Start () {
		myText = GetComponent<Text>();
		// Depth is truncated to whole fathoms, e.g. 123.8 shows as 123.
		myText.text = "TOTAL DEPTH of " + 
		((int)GameControllerBehavior.submarine.GetComponent<MoveSubmarine>().subStats.GetComponent<SubStats>().totalDepthTraveled).ToString() +
		" Fathoms.";
	}

	// Update is called once per frame
	void Update () {
		
	}
}
