/*
 * Holds a torpedo count, numTorpedoes, which starts at zero.
 */
using UnityEngine;

public class TorpedoDispenserBehavior : MonoBehaviour {

	public int numTorpedoes;
}
