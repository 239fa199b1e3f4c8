using UnityEngine;

public partial class CustomizationSpawnPlayerBehavior : MonoBehaviour {
	public GameObject playerPrefab;

	// Use this for initialization
	void Start () {
        // Spawns the preview player at this marker, with no rotation.
        Instantiate(playerPrefab, transform.position, Quaternion.identity);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
