/*
 * An empty ClearAllStatics: there is nothing static to reset here.
 */
using UnityEngine;

public class ChatBoxSwitch : MonoBehaviour {

	public static void ClearAllStatics () {
	}
}
