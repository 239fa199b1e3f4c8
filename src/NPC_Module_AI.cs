using UnityEngine;

public class NPC_Module_AI : MonoBehaviour {
	// The last task the crew gave the bots.
	public CommandWheelBehavior.Commands currentTask;
}
