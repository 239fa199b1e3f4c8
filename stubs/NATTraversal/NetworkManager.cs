// Stand-in for the NATTraversal asset (NAT punchthrough plug-in, not rebuilt): every connection is a direct UNET one; NATHelper stands in for the facilitator's answer.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace NATTraversal {
	public class ExternalServer { }

	public class NATHelper : MonoBehaviour {
		public ulong guid;
		public bool hasFailedToConnectToFacilitator;
	}

	public class NetworkManager : UnityEngine.Networking.NetworkManager {
		public Dictionary<short, NetworkMessageDelegate> clientMsgHandlers = new Dictionary<short, NetworkMessageDelegate>();
		public List<NetworkConnection> deferredConnections = new List<NetworkConnection>();
		public List<ExternalServer> natServers = new List<ExternalServer>();
		// Recorded only: a punchthrough or relay connection falls back to the direct one.
		public bool connectPunchthrough = true, connectRelay = true;
		public bool useUnityMatchmaking = true;
		public NetworkClient directClient, punchthroughClient, relayClient;
		public NetworkConnection directCon, punchthroughCon, relayCon;
		public string externalIP, externalIPv6, hostExternalIP, hostExternalIPv6, hostInternalIP, hostInternalIPv6;
		public object externalIPSource, externalIPv6Source, topo;
		public bool hasEverConnected, isDoneFetchingExternalIPv4, isDoneFetchingExternalIPv6;
		public NetworkID matchID = NetworkID.Invalid;
		public NodeID matchmakingNodeID;
		public NATHelper natHelper;

		// The facilitator's answer: the NAT helper (on this object or anywhere) gets a GUID at once.
		public virtual void Start() {
			if (natHelper == null) natHelper = GetComponent<NATHelper>();
			if (natHelper == null) natHelper = FindObjectOfType<NATHelper>();
			if (natHelper == null) return;
			if (natHelper.guid == 0) natHelper.guid = (ulong)System.Random.Shared.NextInt64(1, long.MaxValue);
			OnDoneConnectingToFacilitator(natHelper.guid);
		}
		public virtual void Update() { }

		// Hosts on hostPort bound to bindIP (when serverBindToIP); with useUnityMatchmaking the match is
		// listed under the name "extIP|intIP|extIPv6|intIPv6|port|guid" (see ParseConnectionInfoFromMatchName).
		public void StartHostAll(string bindIP, int maxConnections, bool matchAdvertise, string matchPassword, int eloScore, int requestDomain, int hostPort) {
			serverBindAddress = bindIP;
			networkPort = hostPort;
			this.maxConnections = maxConnections;
			if (StartHost() == null || !useUnityMatchmaking) return;
			string matchName = externalIP + "|" + bindIP + "|" + externalIPv6 + "|" + "|" + hostPort + "|" + (natHelper != null ? natHelper.guid : 0);
			matchID = NetworkMatch.Publish(this, matchName, maxConnections).networkId;
		}

		// Connects directly: to the internal address if a server listens there in the process, else the external one.
		public void StartClientAll(string hostExternalIP, string hostInternalIP, int hostPort, ulong hostGUID, NetworkID matchID, string hostExternalIPv6, string hostInternalIPv6, object matchInfo, string matchPassword, int eloScore, int requestDomain) {
			this.hostExternalIP = hostExternalIP;
			this.hostInternalIP = hostInternalIP;
			this.hostExternalIPv6 = hostExternalIPv6;
			this.hostInternalIPv6 = hostInternalIPv6;
			this.matchID = matchID;
			networkAddress = NetworkServerSimple.Find(hostInternalIP, hostPort) != null ? hostInternalIP : hostExternalIP;
			networkPort = hostPort;
			directClient = StartClient();
		}

		public void StartClientAll(MatchInfoSnapshot match, object matchInfo, string matchPassword, int eloScore, int requestDomain) {
			string extIP, intIP, extIPv6, intIPv6;
			int port;
			ulong guid;
			ParseConnectionInfoFromMatchName(match.name, out extIP, out intIP, out extIPv6, out intIPv6, out port, out guid);
			StartClientAll(extIP, intIP, port, guid, match.networkId, extIPv6, intIPv6, matchInfo, matchPassword, eloScore, requestDomain);
		}

		// Reads the last six '|'-separated fields of the name: extIP|intIP|extIPv6|intIPv6|port|guid ("" and 0 when missing).
		public static void ParseConnectionInfoFromMatchName(string name, out string externalIP, out string internalIP, out string externalIPv6, out string internalIPv6, out int port, out ulong guid) {
			string[] f = (name ?? string.Empty).Split('|');
			int b = f.Length - 6;
			externalIP = b >= 0 ? f[b] : string.Empty;
			internalIP = b >= 0 ? f[b + 1] : string.Empty;
			externalIPv6 = b >= 0 ? f[b + 2] : string.Empty;
			internalIPv6 = b >= 0 ? f[b + 3] : string.Empty;
			int.TryParse(b >= 0 ? f[b + 4] : null, out port);
			ulong.TryParse(b >= 0 ? f[b + 5] : null, out guid);
		}

		internal override void ClientConnected(NetworkConnection conn) {
			directCon = conn;
			OnMultiClientConnectInternal(conn);
			OnClientConnect(conn);
		}
		internal override void ClientDisconnected(NetworkConnection conn) {
			OnMultiClientDisconnect(conn);
			OnClientDisconnect(conn);
		}
		// A failed attempt is one path failing, not a disconnect: the client waits on (the game times it out).
		internal override void ConnectFailed(NetworkConnection conn) { OnMultiClientDisconnect(conn); }

		public virtual void OnDoneConnectingToFacilitator(ulong guid) { }
		public virtual void OnHolePunchedClient(int natListenPort, int natConnectPort, bool success) { }
		public virtual void OnHolePunchedServer(int natListenPort, ulong clientGUID) { }
		protected virtual void OnMultiClientConnectInternal(NetworkConnection conn) {
			hasEverConnected = true;
			OnMultiClientConnect(conn);
		}
		public virtual void OnMultiClientConnect(NetworkConnection conn) { }
		public virtual void OnMultiClientDisconnect(NetworkConnection conn) { }
	}
}
