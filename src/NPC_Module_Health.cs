using UnityEngine;

public class NPC_Module_Health : MonoBehaviour {
	public bool dead;
	// A bot that lives once stays dead; others leave a skeleton as their body.
	public bool livesOnce;
	public GameObject skeletonInstance;
}
