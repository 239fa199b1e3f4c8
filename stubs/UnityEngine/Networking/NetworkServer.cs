// Stand-in for UNET's NetworkServer, NetworkServerSimple, NetworkConnection, NetworkClient, ClientScene, NetworkTransport, NetworkCRC, ConnectionConfig (not rebuilt): servers and clients of one process, joined through an in-process table of listening ports.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking {
	public static class NetworkServer {
		internal static NetworkServerSimple local;
		static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		static uint nextId = 1;
		static NetworkServer() { EngineLoop.WorldReset += () => { local = null; objects.Clear(); nextId = 1; }; }

		public static bool active { get { return local != null; } }
		public static ReadOnlyCollection<NetworkConnection> connections {
			get { return local != null ? local.connections : new ReadOnlyCollection<NetworkConnection>(new NetworkConnection[0]); }
		}

		internal static bool Listen(string address, int port, NetworkManager manager) {
			if (local != null) return false;
			var s = new NetworkServerSimple();
			if (!s.Listen(address, port)) return false;
			s.manager = manager;
			local = s;
			return true;
		}

		public static void Shutdown() {
			if (local == null) return;
			local.Stop();
			local = null;
			ClearObjects();
		}

		public static void Spawn(GameObject obj) {
			if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
			NetworkIdentity ni = IdentityOf(obj);
			ni.sceneObject = false;
			ni.Register(true);
		}

		public static void Destroy(GameObject obj) {
			NetworkIdentity ni = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
			if (ni != null) objects.Remove(ni.netId);
			Object.Destroy(obj);
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId) {
			NetworkIdentity ni = Find(netId);
			return ni != null ? ni.gameObject : null;
		}

		// The player is the local player when conn is the host's own client connection.
		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) {
			NetworkIdentity ni = IdentityOf(player);
			ni.isLocalPlayer = conn.local;
			conn.players.Add(player);
			Spawn(player);
			return true;
		}

		public static void SetClientReady(NetworkConnection conn) { conn.isReady = true; }
		public static void SetAllClientsNotReady() { if (local != null) foreach (var c in local.conns) c.isReady = false; }

		internal static void DestroyPlayersForConnection(NetworkConnection conn) {
			foreach (var p in conn.players) if (p != null) Destroy(p);
			conn.players.Clear();
		}

		internal static NetworkIdentity IdentityOf(GameObject obj) {
			NetworkIdentity ni = obj.GetComponent<NetworkIdentity>();
			return ni != null ? ni : obj.AddComponent<NetworkIdentity>();
		}
		internal static NetworkIdentity Find(NetworkInstanceId netId) {
			NetworkIdentity ni;
			return objects.TryGetValue(netId, out ni) && ni != null ? ni : null;
		}
		internal static NetworkInstanceId Add(NetworkIdentity ni) {
			var id = new NetworkInstanceId(nextId++);
			objects[id] = ni;
			return id;
		}
		// Spawns the scene's objects (on the server, or as a client of a remote one) and runs their pending OnStart callbacks.
		internal static void SpawnObjects() { foreach (var ni in Object.FindObjectsOfType<NetworkIdentity>()) ni.Register(active); }
		internal static void ClearObjects() {
			foreach (var ni in objects.Values) {
				if (ni == null) continue;
				if (ni.sceneObject) ni.Clear(); else Object.Destroy(ni.gameObject);
			}
			objects.Clear();
		}
	}

	// A listening server in the process's table of ports. NetworkServer's own is one; a test stands up a
	// remote game's host with `new NetworkServerSimple().Listen(ip, 7777)` (or Listen(7777) for any
	// address): StartClient to it connects, the client's playerPrefab spawns as its local player, and
	// `DisconnectAllConnections()`/`Stop()` drop the client (OnClientDisconnect runs on it).
	public class NetworkServerSimple {
		static readonly Dictionary<int, NetworkServerSimple> listening = new Dictionary<int, NetworkServerSimple>();
		static NetworkServerSimple() { EngineLoop.WorldReset += listening.Clear; }
		internal NetworkManager manager;
		internal readonly List<NetworkConnection> conns = new List<NetworkConnection>();
		string address;
		int port = -1, nextConnectionId = 1;

		public ReadOnlyCollection<NetworkConnection> connections { get { return new ReadOnlyCollection<NetworkConnection>(conns.ToArray()); } }
		public bool Listen(int serverListenPort) { return Listen(null, serverListenPort); }
		public bool Listen(string ipAddress, int serverListenPort) {
			if (listening.ContainsKey(serverListenPort)) { Debug.LogError("Port " + serverListenPort + " is already in use."); return false; }
			address = ipAddress;
			port = serverListenPort;
			listening[port] = this;
			return true;
		}
		public void DisconnectAllConnections() { foreach (var c in conns.ToArray()) c.Disconnect(); }
		public void Stop() {
			manager = null;
			foreach (var c in conns.ToArray()) { if (c.local) c.Close(); else c.Disconnect(); }
			NetworkServerSimple s;
			if (listening.TryGetValue(port, out s) && s == this) listening.Remove(port);
		}

		// A manager's server takes up to its maxConnections remote clients (the host's own aside), as UNET's host topology does.
		internal bool Full { get { return manager != null && conns.FindAll(c => !c.local).Count >= manager.maxConnections; } }

		internal static NetworkServerSimple Find(string address, int port) {
			NetworkServerSimple s;
			return listening.TryGetValue(port, out s) && (string.IsNullOrEmpty(s.address) || s.address == address) ? s : null;
		}
		// Makes the server's and the client's ends of a new connection; the server's manager hears OnServerConnect.
		internal static NetworkConnection Connect(NetworkClient client, NetworkServerSimple server, bool local) {
			int id = local ? 0 : server.nextConnectionId++;
			var s = new NetworkConnection { connectionId = id, hostId = 0, address = local ? "localClient" : "127.0.0.1", isConnected = true, local = local, server = server };
			var c = new NetworkConnection { connectionId = id, hostId = 0, address = local ? "localServer" : client.manager.networkAddress, isConnected = true, local = local, client = client, peer = s };
			s.peer = c;
			server.conns.Add(s);
			client.connection = c;
			if (server.manager != null) server.manager.OnServerConnect(s);
			return c;
		}
	}

	public class NetworkConnection {
		public int connectionId = -1;
		public int hostId = -1;
		public string address;
		public bool isReady;
		public bool isConnected { get; internal set; }
		internal bool local;
		internal NetworkConnection peer;
		internal NetworkServerSimple server;
		internal NetworkClient client;
		internal readonly List<GameObject> players = new List<GameObject>();

		// Closes both ends. Dropped by the server: the client's manager hears OnClientDisconnect. Either way the server's manager hears OnServerDisconnect.
		// The host's own local connection is not closed this way (it goes with StopHost).
		public void Disconnect() {
			if (local || !isConnected) return;
			Close();
			NetworkConnection s = server != null ? this : peer, c = client != null ? this : peer;
			if (s.server.manager != null) s.server.manager.OnServerDisconnect(s);
			if (this == s && c.client.manager != null) c.client.manager.ClientDisconnected(c);
		}
		internal void Close() {
			isConnected = peer.isConnected = false;
			isReady = peer.isReady = false;
			NetworkConnection s = server != null ? this : peer;
			s.server.conns.Remove(s);
		}
		internal bool HasPlayer() { return players.Exists(p => p != null) || (peer != null && peer.players.Exists(p => p != null)); }
	}

	public class NetworkClient {
		public static List<NetworkClient> allClients { get; } = new List<NetworkClient>();
		public static bool active { get { return allClients.Count > 0; } }
		static NetworkClient() { EngineLoop.WorldReset += allClients.Clear; }
		internal readonly NetworkManager manager;
		internal NetworkClient(NetworkManager m) { manager = m; allClients.Add(this); }

		public NetworkConnection connection { get; internal set; }
		public bool isConnected { get { return connection != null && connection.isConnected; } }
		public void Disconnect() { if (connection != null) connection.Disconnect(); }
		public void Shutdown() { allClients.Remove(this); }
		public static void ShutdownAll() { foreach (var c in allClients.ToArray()) { c.Disconnect(); c.Shutdown(); } }
	}

	public static class ClientScene {
		internal static NetworkConnection readyConnection;
		static ClientScene() { EngineLoop.WorldReset += () => readyConnection = null; }

		public static GameObject FindLocalObject(NetworkInstanceId netId) { return NetworkServer.FindLocalObject(netId); }

		public static bool Ready(NetworkConnection conn) {
			conn.isReady = true;
			readyConnection = conn;
			NetworkConnection s = conn.peer;
			if (s != null && s.server.manager != null) s.server.manager.OnServerReady(s);
			return true;
		}

		// A server with a manager adds the player itself; one without (a remote game's host) spawns this client's playerPrefab as its local player.
		public static bool AddPlayer(short playerControllerId) {
			NetworkConnection c = readyConnection;
			if (c == null || c.peer == null) return false;
			if (c.peer.server.manager != null) { c.peer.server.manager.OnServerAddPlayer(c.peer, playerControllerId); return true; }
			GameObject prefab = c.client.manager.playerPrefab;
			if (prefab == null) return false;
			GameObject player = Object.Instantiate(prefab);
			c.players.Add(player);
			NetworkIdentity ni = NetworkServer.IdentityOf(player);
			ni.isLocalPlayer = true;
			ni.sceneObject = false;
			ni.Register(false);
			return true;
		}
	}

	public static class NetworkTransport {
		// Everything is in one process: no round trip.
		public static int GetCurrentRTT(int hostId, int connectionId, out byte error) { error = 0; return 0; }
	}

	public static class NetworkCRC {
		public static void RegisterBehaviour(string name, int channel) { }
	}

	public enum ConnectionAcksType { Acks32, Acks64, Acks96, Acks128 }

	public class ConnectionConfig {
		public ConnectionAcksType AcksType;
		public ushort FragmentSize, MaxCombinedReliableMessageCount, MaxCombinedReliableMessageSize, MaxSentMessageQueueSize;
		public byte NetworkDropThreshold;
	}

	public class NetworkMessage { }
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);
}
