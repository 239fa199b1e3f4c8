/*
 * Animates a smashed crate: the pieces fly outward, start fading after three seconds, and the
 * object is then destroyed, through a server request when it is networked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CrateSmashedBehavior : MonoBehaviour {
	Rigidbody2D[] childRBs;
	SpriteRenderer[] childSprites;


	// Use this for initialization
	void Start () {
		childRBs = GetComponentsInChildren<Rigidbody2D> ();
		childSprites = GetComponentsInChildren<SpriteRenderer> ();

		// Velocity is twice the piece's local offset, so a piece at (0.5, -0.25) starts at (1,
		// -0.5).
		foreach (Rigidbody2D rb in childRBs) {
			Vector2 startPush = rb.gameObject.transform.localPosition;
			startPush *= 2f;
			rb.velocity = startPush;
		}

		Invoke ("StartFade", 3f);
	}

	IEnumerator FadeCrateParticles() {
		while (childSprites [0].color.a > 0.01f) {
			Color newColor = childSprites [0].color;
			// Alpha keeps 97.5% of its value each frame, so starting from 1 it falls below 0.01
			// after about 182 frames.
			newColor.a = Mathf.Lerp (newColor.a, 0.0f, 0.025f);

			foreach (SpriteRenderer sr in childSprites) {
				sr.color = newColor;
			}

			yield return null;
		}

		DestroySelf ();
	}

	void StartFade() {
		StartCoroutine ("FadeCrateParticles");
	}

	/// <summary>
	/// A networked crate is destroyed only by the server instance, through a request; a crate
	/// without a NetworkIdentity is destroyed locally.
	/// </summary>
	void DestroySelf() {
		NetworkIdentity myId = GetComponent<NetworkIdentity> ();

		if (myId != null) {
			if (myId.isServer) {
				NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestDestroyObject (gameObject);
			}
		} else {
			Destroy (gameObject);
		}
	}
}
