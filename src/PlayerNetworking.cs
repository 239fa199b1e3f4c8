/*
 * Each player object adds itself to NetworkManagerBehavior.allPlayersInGame at Start. The local
 * player's copy also publishes itself, its GameObject and its netId as the local-player statics.
 * Other scripts reach the server through the public CallCmd wrappers. Several commands only relay
 * to a matching rpc (chat, staff targets, game over, dynamite). Others act on the server directly:
 * spawning, destroying, damage, console seats, bot tasks, cave loading and potions. Rpcs act on
 * each client's own copy of the scene, found by object name or by a static lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// The player's network hub: commands run on the server, rpcs on every client.
/// </summary>
public class PlayerNetworking : NetworkBehaviour {

	public enum ChatMessageType {PLAYER, BOT, NPC, TIMETRAVELER, ATLANTEAN, ODOBENIAN, GHOSTPIRATE, LAMPREY, BARNACLE, TIKI, AURELIAN, GIGER, EGYPTIAN, SCHOLAR};

	// A chat line: Text + ChatTextColorPicker, placed under the scene's "ChatPanel".
	public GameObject chatLinePrefab;

	void Start() {
		// The Contains check keeps each player in the shared list only once.
		if (!NetworkManagerBehavior.allPlayersInGame.Contains(gameObject)) {
			NetworkManagerBehavior.allPlayersInGame.Add(gameObject);
		}
		// Only the copy this client owns sets the local-player statics, which WeaponParent and the
		// dynamite rpc compare against.
		if (isLocalPlayer) {
			NetworkManagerBehavior.myPlayerNetworking = this;
			NetworkManagerBehavior.myLocalPlayer = gameObject;
			NetworkManagerBehavior.myPlayerID = netId;
		}
	}

	/// <summary>
	/// Looks the manager up on every call through NetworkManager.singleton; callers use the result
	/// without a null check.
	/// </summary>
	NetworkManagerBehavior Manager() {
		return NetworkManager.singleton.GetComponent<NetworkManagerBehavior>();
	}

	[Command]
	public void CmdRequestDestroyObject(GameObject obj) {
		NetworkServer.Destroy(obj);
	}

	[Command]
	public void CmdSERVERONLYSpawnInstantiatedObject(GameObject obj) {
		NetworkServer.Spawn(obj);
	}

	[Command]
	public void CmdLoadedCave(GameObject player) {
		NetworkManagerBehavior manager = Manager();
		// Each player counts once however often it reports, e.g. the same player reporting twice
		// leaves numPlayersLoadedCave at 1.
		if (!manager.playersLoadedCave.Contains(player)) {
			manager.playersLoadedCave.Add(player);
		}
		// The static count always mirrors the list's size after each report.
		NetworkManagerBehavior.numPlayersLoadedCave = manager.playersLoadedCave.Count;
	}

	[Command]
	public void CmdCreateMessage(string message, int messageType, int senderId) {
		// The server only relays the message; each client then builds its own chat line.
		RpcSetMessageParameters(message, messageType, senderId);
	}

	[ClientRpc]
	public void RpcSetMessageParameters(string message, int messageType, int senderId) {
		GameObject panel = GameObject.Find("ChatPanel");
		// With no ChatPanel in the scene or no prefab assigned, the message only goes to the log.
		if (panel == null || chatLinePrefab == null) {
			Debug.Log("Chat: " + message);
			return;
		}
		GameObject line = Instantiate(chatLinePrefab);
		line.transform.parent = panel.transform;
		line.GetComponent<Text>().text = message;
		line.GetComponent<ChatTextColorPicker>().SetColor(senderId);
	}

	[Command]
	public void CmdRequestBotTask(CommandWheelBehavior.Commands task) {
		// With no NPC_ControllerBehavior in the scene the order is dropped; otherwise every
		// NPC_Module_AI receives the task.
		NPC_ControllerBehavior controller = FindObjectOfType<NPC_ControllerBehavior>();
		if (controller != null) {
			controller.GiveBotsTask(task);
		}
	}

	[Command]
	public void CmdMakeInteriorEnemyProjectile(GameObject projectile, Vector3 position, Vector3 direction, Quaternion rotation) {
		// Instantiated on the server from the given prefab. Direction is set before
		// NetworkServer.Spawn, and a prefab without InteriorEnemyProjectileBehavior is still
		// spawned, just with no direction set.
		GameObject made = Instantiate(projectile, position, rotation);
		InteriorEnemyProjectileBehavior behaviour = made.GetComponent<InteriorEnemyProjectileBehavior>();
		if (behaviour != null) {
			behaviour.direction = direction;
		}
		NetworkServer.Spawn(made);
	}

	[Command]
	public void CmdSetEldritchStaffProjectileTarget(GameObject target, string projectileId) {
		RpcSetEldritchStaffProjectileTarget(target, projectileId);
	}

	[ClientRpc]
	public void RpcSetEldritchStaffProjectileTarget(GameObject target, string projectileId) {
		// Each client finds its own copy of the projectile by the string id; a client with no
		// match ignores the target.
		eldritchStaffProjectileBehavior projectile = eldritchStaffProjectileBehavior.GetStaffProjectileWithId(projectileId);
		if (projectile != null) {
			projectile.SetTarget(target);
		}
	}

	// A negative amount heals.
	[Command]
	public void CmdRequestApplyDamagePlayer(GameObject player, int amount, bool isMyPlayer, bool overrideCanHit) {
		// The damage source passed on is this player's GameObject, and the hit point is the
		// target's own position.
		player.GetComponent<HealthController>().ApplyDamage(amount, isMyPlayer, player.transform.position, gameObject, overrideCanHit);
	}

	// Takes a free console, or releases one this player holds.
	[Command]
	public void CmdRequestConsoleAccess(GameObject console, GameObject player, bool take) {
		NavigationConsoleBehavior nav = console.GetComponent<NavigationConsoleBehavior>();
		// A seat changes only from the expected holder: taking needs playerUsing to be null, and
		// releasing needs it to be this player. A second taker, or someone else releasing, leaves
		// the seat unchanged. Both console types are checked, so an object carrying both is
		// updated in each.
		if (nav != null && nav.playerUsing == (take ? null : player)) {
			nav.playerUsing = take ? player : null;
		}
		WeaponsConsoleBehavior weapons = console.GetComponent<WeaponsConsoleBehavior>();
		if (weapons != null && weapons.playerUsing == (take ? null : player)) {
			weapons.playerUsing = take ? player : null;
		}
	}

	[Command]
	public void CmdContinueCivChat(GameObject civ) {
		// The object must carry CivilizationDialog; the next dialogue piece is sent from the
		// server side.
		civ.GetComponent<CivilizationDialog>().ServerSendNextDialoguePiece();
	}

	[Command]
	public void CmdSendGameOver() {
		// Relays game over so every client's own manager runs FireOnGameOver.
		RpcFireOnGameOver();
	}

	[ClientRpc]
	public void RpcFireOnGameOver() {
		Manager().FireOnGameOver();
	}

	[Command]
	public void CmdThrowDynamite(GameObject player, Vector2 aim) {
		RpcThrowDynamite(player, aim);
	}

	// The thrower already threw locally; other copies of the player replay it.
	[ClientRpc]
	public void RpcThrowDynamite(GameObject player, Vector2 aim) {
		if (player == null || player == NetworkManagerBehavior.myLocalPlayer) {
			return;
		}
		DynamiteBehavior dynamite = player.GetComponentInChildren<DynamiteBehavior>();
		if (dynamite != null) {
			// The aim goes into netMouseX and netMouseY before Action, so the replayed throw uses
			// the thrower's aim rather than this client's mouse.
			dynamite.netMouseX = aim.x;
			dynamite.netMouseY = aim.y;
			dynamite.Action();
		}
	}

	[Command]
	public void CmdRequestAddPotionToXPHandler() {
		// Does nothing when no XPHandler has registered itself in its Awake.
		if (GameControllerBehavior.xpHandler != null) {
			GameControllerBehavior.xpHandler.AddPotion();
		}
	}

	[ClientRpc]
	public void RpcRequestPlayerToBrig(GameObject player, int brigSeconds, bool autoKicked, string reason) {
		Debug.Log(player.name + " sent to the brig: " + reason);
		// Every client logs and moves the player, but only the sent player's own client shows the
		// reason, for brigSeconds.
		if (player == NetworkManagerBehavior.myLocalPlayer) {
			TechLogCanvasBehavior.SetDisplayString(reason, brigSeconds);
		}
		// If the scene has no BrigPoint, the player stays where it is.
		GameObject brig = GameObject.Find("BrigPoint");
		if (brig != null) {
			player.transform.position = brig.transform.position;
		}
	}

	// Re-sends my player's name, id and health so newly joined players see them.
	public void SendInfoAboutMyPlayerToNewPlayers() {
		PlayerIdentification identity = GetComponent<PlayerIdentification>();
		// Without a PlayerIdentification component nothing is sent; each value goes through its
		// own command.
		if (identity != null) {
			identity.CmdRefreshSteamName(identity.playerSteamName);
			identity.CmdRefreshSteamId(identity.playerSteamId);
			identity.CmdSetNetworkedHealth(identity.health);
		}
	}

	/// <summary>
	/// One-line public wrappers that let other scripts issue each command or rpc as a plain method
	/// call.
	/// </summary>
	public void CallCmdRequestDestroyObject(GameObject obj) { CmdRequestDestroyObject(obj); }
	public void CallCmdSERVERONLYSpawnInstantiatedObject(GameObject obj) { CmdSERVERONLYSpawnInstantiatedObject(obj); }
	public void CallCmdLoadedCave(GameObject player) { CmdLoadedCave(player); }
	public void CallCmdCreateMessage(string message, int messageType, int senderId) { CmdCreateMessage(message, messageType, senderId); }
	public void CallRpcSetMessageParameters(string message, int messageType, int senderId) { RpcSetMessageParameters(message, messageType, senderId); }
	public void CallCmdRequestBotTask(CommandWheelBehavior.Commands task) { CmdRequestBotTask(task); }
	public void CallCmdMakeInteriorEnemyProjectile(GameObject projectile, Vector3 position, Vector3 direction, Quaternion rotation) { CmdMakeInteriorEnemyProjectile(projectile, position, direction, rotation); }
	public void CallCmdSetEldritchStaffProjectileTarget(GameObject target, string projectileId) { CmdSetEldritchStaffProjectileTarget(target, projectileId); }
	public void CallCmdRequestApplyDamagePlayer(GameObject player, int amount, bool isMyPlayer, bool overrideCanHit) { CmdRequestApplyDamagePlayer(player, amount, isMyPlayer, overrideCanHit); }
	public void CallCmdRequestConsoleAccess(GameObject console, GameObject player, bool take) { CmdRequestConsoleAccess(console, player, take); }
	public void CallCmdContinueCivChat(GameObject civ) { CmdContinueCivChat(civ); }
	public void CallCmdSendGameOver() { CmdSendGameOver(); }
	public void CallCmdRequestAddPotionToXPHandler() { CmdRequestAddPotionToXPHandler(); }
}
