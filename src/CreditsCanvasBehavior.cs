/*
 * Registers itself as GameControllerBehavior.credits and exposes calls that scroll the credits,
 * play their music while muting the interior and exterior sound effects, and fade that music out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreditsCanvasBehavior : MonoBehaviour {

	public Animator creditsAnim;
	public AudioSource creditsMusic;

	void Start () {
		GameControllerBehavior.credits = this;
	}

	void OnDestroy() {
		StopAllCoroutines ();
	}

	public void RunCreditsAnimation() {
		creditsAnim.SetTrigger ("ScrollUp");
	}

	public void PlayCreditsMusic() {
		creditsMusic.Play ();

		AudioManagerBehavior audioMan = FindObjectOfType<AudioManagerBehavior>();
		audioMan.TurnOffExteriorSFX ();
		audioMan.TurnOffInteriorSFX ();
	}

	public void StopCreditsMusic() {
		StartCoroutine (FadeOutCredits ());
	}

	IEnumerator FadeOutCredits () {
		while (creditsMusic.volume > 0.02f) {
			// Each frame the volume loses a fraction equal to deltaTime, about 1.7% at 60 fps,
			// until it drops to 0.02 and playback stops.
			creditsMusic.volume = Mathf.Lerp (creditsMusic.volume, 0.0f, Time.deltaTime);
			yield return null;
		}

		creditsMusic.Stop ();
	}
}
