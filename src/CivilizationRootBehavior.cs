using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class CivilizationRootBehavior : MonoBehaviour {

	[Header("Properties to watch for debugging")]
	[SerializeField] CivilizationRigger[] foundRiggers;
	[SerializeField] bool isServerOrig;
	private List<GameObject> spawnedObjs = new List<GameObject>();

	// Use this for initialization
	void Start () {

		// Only the host spawns and later destroys the props; clients just mark the cave ready and
		// report it loaded.
		isServerOrig = NetworkManagerBehavior.myPlayerNetworking != null && NetworkManagerBehavior.myPlayerNetworking.isServer;

		if (isServerOrig) {
			//spawn the objects
			StartCoroutine (SpawnCivilizationObjects ());

			// Unsubscribed again in OnDisable, so a disabled root never destroys objects when the
			// cave is left.
			NetworkManagerBehavior.LeaveCave += DestroyAllCivilizationObjects;
		}

		StartCoroutine (SetCaveIsReady ());
		StartCoroutine (SetLoadedCave ());
	}

	void OnDisable() {
		CancelInvoke ();

		StopAllCoroutines ();

		if (isServerOrig) {
			NetworkManagerBehavior.LeaveCave -= DestroyAllCivilizationObjects;
		}
	}

    IEnumerator SetLoadedCave()
    {
        // Waits three frames, then until the local player's networking exists, before reporting
        // the cave as loaded.
        yield return null;
        yield return null;
        yield return null;
        while (NetworkManagerBehavior.myPlayerNetworking == null)
        {
            yield return null;
        }

        NetworkManagerBehavior.myPlayerNetworking.CallCmdLoadedCave(NetworkManagerBehavior.myLocalPlayer);
    }

    IEnumerator SpawnCivilizationObjects() {
		// One frame of delay, so child riggers present by the first frame are found.
		yield return null;

		foundRiggers = GetComponentsInChildren<CivilizationRigger> ();

		if (foundRiggers != null) {
			if (foundRiggers.Length > 0) {
                foreach (CivilizationRigger cr in foundRiggers)
                {

                    if (cr.myPrefab != null)
                    {
                        GameObject spawnedObj = Instantiate(cr.myPrefab, cr.transform.position, Quaternion.identity);
                        // Each rigger prefab is instantiated locally, then spawned on the network
                        // and recorded so the leave-cave cleanup can destroy it.
                        NetworkManagerBehavior.myPlayerNetworking.CallCmdSERVERONLYSpawnInstantiatedObject(spawnedObj);
                        spawnedObjs.Add(spawnedObj);
                    }
				}
			}
		}
	}

	IEnumerator SetCaveIsReady() {
		//this will set this bool true in SubmarineHatchBehavior, but with a wait.
		//this will guarantee that all caves are properly loaded with all of their information, including spawnpoints and the final bot task-dispatchers and location controllers, etc.
		//Others can use SubmarineHatchBehavior.caveIsReady to read this after this waits two frames.
		yield return null;
		// Two frames pass before the flag is set, so readers see a fully loaded cave.
		yield return null;
		SubmarineHatchBehavior.caveIsReady = true;
	}
	
	void DestroyAllCivilizationObjects() {
		if (spawnedObjs.Count > 0) {
			foreach (GameObject spawnedObj in spawnedObjs) {

				if (spawnedObj != null) {

					// Objects flagged dontDelete are skipped and stay on the network after the
					// cave is left.
					if (spawnedObj.GetComponent<DontDeleteOnCaveCleanup> () != null && spawnedObj.GetComponent<DontDeleteOnCaveCleanup> ().dontDelete) {
						continue;
					}

					NetworkManagerBehavior.myPlayerNetworking.CallCmdRequestDestroyObject (spawnedObj);
				}
			}
		}
	}
}
