using UnityEngine;
using UnityEngine.Networking;

public class MainPowerConsoleSwitchBehavior : NetworkBehaviour {

	// 0 is power off; EMPRechargeLightBehavior shows the EMP charge there and pulses while uncharged.
	public int switchState = 1;
	public bool EMPCharged = true;

	// An EMP hit shorts the sub's power to 0 and sets the EMP charge (EMPExteriorBehavior sends false).
	[ClientRpc]
	public void RpcEMP(bool charged) {
		switchState = 0;
		EMPCharged = charged;
	}

	public void CallRpcEMP(bool charged) {
		RpcEMP(charged);
	}
}
