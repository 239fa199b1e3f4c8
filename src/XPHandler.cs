/*
 * Publishes itself on Awake as GameControllerBehavior.xpHandler and counts potions added one at a
 * time.
 */
using UnityEngine;

public class XPHandler : MonoBehaviour {

	public int numLoops;
	public int numPotions;

	void Awake () {
		GameControllerBehavior.xpHandler = this;
	}

	public void AddPotion () {
		numPotions++;
	}
}
