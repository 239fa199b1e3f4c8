/*
 * Silences the exterior or interior sound list by stopping each source and zeroing its volume, so
 * a later Play stays quiet.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManagerBehavior : MonoBehaviour {

	public List<AudioSource> exteriorSFX;
	public List<AudioSource> interiorSFX;

	public void TurnOffExteriorSFX () {
		TurnOff (exteriorSFX);
	}

	public void TurnOffInteriorSFX () {
		TurnOff (interiorSFX);
	}

	static void TurnOff (List<AudioSource> sources) {
		foreach (AudioSource source in sources) {
			source.Stop ();
			source.volume = 0f;
		}
	}
}
