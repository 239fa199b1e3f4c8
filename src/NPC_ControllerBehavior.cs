using UnityEngine;

/// <summary>
/// Hands the crew's orders to the bots.
/// </summary>
public class NPC_ControllerBehavior : MonoBehaviour {
	public void GiveBotsTask(CommandWheelBehavior.Commands task) {
		foreach (NPC_Module_AI bot in FindObjectsOfType<NPC_Module_AI>()) {
			bot.currentTask = task;
		}
	}
}
