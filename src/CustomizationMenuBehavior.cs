/*
 * Runs the customization menu's curtain transition: Start finds the object named Curtains and
 * opens it, and the back button closes it and later asks the network manager to go to the play
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class CustomizationMenuBehavior : MonoBehaviour {

	public AudioSource curtainSound;
	private GameObject curtains;

	void Start () {
		curtains = GameObject.Find("Curtains");
		curtains.GetComponent<Animator>().SetBool("open", true);
		curtainSound.Play();
	}

	public void BackButton()
	{
		curtains.GetComponent<Animator>().SetBool("open", false);
		curtainSound.Play();
		// The one-second delay gives the closing animation time to play before leaving.
		Invoke("BackButtonFunction", 1f);
	}

	public void BackButtonFunction()
	{
		NetworkManagerBehavior netBehaviorScript = NetworkManager.singleton.GetComponent<NetworkManagerBehavior>();

		netBehaviorScript.hasDisabled = false;
		netBehaviorScript.CallFireOnGameEnd("PlayMenu");
	}
}
