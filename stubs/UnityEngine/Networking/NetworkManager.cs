// Stand-in for UnityEngine.Networking.NetworkManager (UNET, not rebuilt): host, server and client in one process, with Unity's callback order.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking {
	public class NetworkManager : MonoBehaviour {
		public static NetworkManager singleton;
		public static string networkSceneName { get; set; } = "";
		static NetworkManager() { EngineLoop.WorldReset += () => { singleton = null; networkSceneName = ""; }; }

		public bool dontDestroyOnLoad = true;
		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public string serverBindAddress = "";
		public bool serverBindToIP;
		public int maxConnections = 4;
		public GameObject playerPrefab;
		/// <summary>
		/// Nothing here reads onlineScene or offlineScene, so starting and stopping load no scene,
		/// unlike UNET, which changes to them.
		/// </summary>
		public string onlineScene = "";
		public string offlineScene = "";
		public NetworkMatch matchMaker;
		public NetworkClient client;
		public ConnectionConfig connectionConfig { get; } = new ConnectionConfig();

		// One manager: a second one kept across scenes removes itself.
		void Awake() {
			if (dontDestroyOnLoad) {
				if (singleton != null && singleton != this) { Destroy(gameObject); return; }
				DontDestroyOnLoad(gameObject);
			}
			singleton = this;
		}

		public int numPlayers {
			get { int n = 0; foreach (var c in NetworkServer.connections) n += c.players.FindAll(p => p != null).Count; return n; }
		}
		public bool IsClientConnected() { return client != null && client.isConnected; }

		// Listens on networkPort (on serverBindAddress when serverBindToIP) in the process's table.
		public bool StartServer() {
			if (!NetworkServer.Listen(serverBindToIP ? serverBindAddress : null, networkPort, this)) return false;
			OnStartServer();
			NetworkServer.SpawnObjects();
			return true;
		}

		public NetworkClient StartHost() {
			if (!StartServer()) return null;
			client = new NetworkClient(this);
			NetworkConnection conn = NetworkServerSimple.Connect(client, NetworkServer.local, true);
			OnStartClient(client);
			NetworkServer.SpawnObjects();
			OnClientConnect(conn);
			return client;
		}

		// Connects only to a server listening on (networkAddress, networkPort) in the process and not full; else OnClientDisconnect.
		public NetworkClient StartClient() {
			// Unlike UNET's asynchronous connect, OnClientConnect, or OnClientDisconnect on
			// failure, has already run by the time StartClient returns.
			NetworkClient c = client = new NetworkClient(this);
			OnStartClient(c);
			NetworkServerSimple server = NetworkServerSimple.Find(networkAddress, networkPort);
			if (server == null || server.Full) {
				Debug.LogWarning("Failed to connect to " + networkAddress + ":" + networkPort);
				c.connection = new NetworkConnection { address = networkAddress };
				ConnectFailed(c.connection);
				return c;
			}
			NetworkConnection conn = NetworkServerSimple.Connect(c, server, false);
			NetworkServer.SpawnObjects();
			ClientConnected(conn);
			return c;
		}

		public void StopHost() { StopServer(); StopClient(); }

		public void StopServer() {
			if (!NetworkServer.active) return;
			NetworkMatch.matches.RemoveAll(m => m.host == this);
			NetworkServer.Shutdown();
		}

		// A deliberate stop: OnClientDisconnect does not run.
		public void StopClient() {
			if (client != null) { client.Disconnect(); client.Shutdown(); client = null; }
			ClientScene.readyConnection = null;
			if (NetworkServer.active) return;
			NetworkServer.ClearObjects();
		}

		public void StopMatchMaker() {
			if (matchMaker != null) Destroy(matchMaker);
			matchMaker = null;
		}

		public virtual void ServerChangeScene(string newSceneName) {
			NetworkServer.SetAllClientsNotReady();
			networkSceneName = newSceneName;
			SceneManager.sceneLoaded += SceneLoadedForChange;
			SceneManager.LoadScene(newSceneName);
		}
		void SceneLoadedForChange(Scene scene, LoadSceneMode mode) {
			SceneManager.sceneLoaded -= SceneLoadedForChange;
			StartCoroutine(FinishLoadScene());
		}
		// One frame later, as the clients' scene-ready messages would come.
		IEnumerator FinishLoadScene() {
			yield return null;
			NetworkServer.SpawnObjects();
			OnServerSceneChanged(networkSceneName);
			if (IsClientConnected()) OnClientSceneChanged(client.connection);
		}

		internal virtual void ClientConnected(NetworkConnection conn) { OnClientConnect(conn); }
		internal virtual void ClientDisconnected(NetworkConnection conn) { OnClientDisconnect(conn); }
		internal virtual void ConnectFailed(NetworkConnection conn) { OnClientDisconnect(conn); }

		public virtual void OnStartServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
		public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) {
			if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager."); return; }
			NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
		}
		public virtual void OnServerSceneChanged(string sceneName) { }
		public virtual void OnClientConnect(NetworkConnection conn) {
			ClientScene.Ready(conn);
			ClientScene.AddPlayer(0);
		}
		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
		public virtual void OnClientSceneChanged(NetworkConnection conn) {
			ClientScene.Ready(conn);
			if (!conn.HasPlayer()) ClientScene.AddPlayer(0);
		}
		public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) { }
	}
}
