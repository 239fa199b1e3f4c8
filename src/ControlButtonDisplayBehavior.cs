/*
 * Shows the on-screen key for one hardInput binding, labelling the child text with the key's name
 * on enable and switching sprites while the key is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlButtonDisplayBehavior : MonoBehaviour {

	UnityEngine.UI.Text myText;
	Image myImage;

	public string hardKeyString;
	public Sprite keySprite, keyPressedSprite;

	void Start () {
	}

	void OnEnable() {
		myText = GetComponentInChildren<UnityEngine.UI.Text>();
		myImage = GetComponent<Image> ();

		myImage.sprite = keySprite;
		myText.text = hardInput.GetKeyName (hardKeyString, true);
	}

	void Update () {
		if (hardInput.GetKey (hardKeyString)) {
			// Assigns the sprite only when it changes, so it is not reset every frame.
			if (myImage.sprite != keyPressedSprite) {
				myImage.sprite = keyPressedSprite;
			}
		} else {
			if (myImage.sprite != keySprite) {
				myImage.sprite = keySprite;
			}
		}
	}
}
