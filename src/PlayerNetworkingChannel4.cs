using UnityEngine.Networking;

/// <summary>
/// The player's networking on channel 4; nothing in this build sends on it.
/// </summary>
public class PlayerNetworkingChannel4 : NetworkBehaviour {
}
