/*
 * Shows, each frame, the torpedo count of the TorpedoDispenserBehavior found three parents above
 * this text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlText : MonoBehaviour {

	TorpedoDispenserBehavior torpBehav;
	Text myText;

	void Start () {
		torpBehav = transform.parent.parent.parent.GetComponent<TorpedoDispenserBehavior> ();
		myText = GetComponent<Text> ();
	}

	void Update () {
		myText.text = torpBehav.numTorpedoes.ToString ();
	}
}
