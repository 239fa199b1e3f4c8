/*
 * Publishes the last-awakened spawn point through a static field that is cleared on disable,
 * removes its SpriteRenderer at start, and mirrors its z rotation by the parent chunk's scale.
 */
using UnityEngine;

public class CivilizationSpawnPointBehavior : MonoBehaviour {
	public static CivilizationSpawnPointBehavior staticSpawnPoint;

	public bool receivedParentScale;
	float chunkXScale = 1f;
	float chunkYScale = 1f;

	/// <summary>
	/// With z = 30, a negative Y scale gives 330, and negative X and Y scales give 180 - 30 = 150,
	/// then 360 - 150 = 210.
	/// </summary>
	public float zRotationValue {
		get {
			float myZ = transform.eulerAngles.z;

			if (chunkYScale < 0f) {
				if (chunkXScale < 0f) {
					myZ = 180f - myZ;
					if (myZ < 0f) {
						myZ += 360f;
					}
				}

				myZ = 360f - myZ;
				if (myZ < 0f) {
					myZ += 360f;
				}
			}
			return myZ;
		}
	}

	void Awake() {
		staticSpawnPoint = this;
	}

	void Start() {
		SpriteRenderer mySprite = GetComponent<SpriteRenderer> ();
		if (mySprite != null) {
			Destroy (mySprite);
		}
	}

	public void ReceiveChunkScale(float chunkX, float chunkY) {
		receivedParentScale = true;
		chunkXScale = chunkX;
		chunkYScale = chunkY;
	}

	void OnDisable() {
		staticSpawnPoint = null;
	}
}
