// Stand-in for UnityEngine.Networking.NetworkDiscovery (UNET LAN discovery, not rebuilt): each frame a listening client receives the broadcastData of every server running in the process.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking {
	public struct NetworkBroadcastResult {
		public string serverAddress;
		public byte[] broadcastData;
	}

	public class NetworkDiscovery : MonoBehaviour {
		const string FromAddress = "::ffff:127.0.0.1";
		static readonly List<NetworkDiscovery> servers = new List<NetworkDiscovery>();
		static NetworkDiscovery() { EngineLoop.WorldReset += servers.Clear; }

		public string broadcastData = "HELLO";
		public int broadcastInterval = 1000;
		public bool running { get; private set; }
		public bool isServer { get; private set; }
		public bool isClient { get; private set; }
		public Dictionary<string, NetworkBroadcastResult> broadcastsReceived { get; private set; }

		public bool Initialize() { return true; }
		public bool StartAsServer() {
			if (running) return false;
			running = isServer = true;
			servers.Add(this);
			return true;
		}
		public bool StartAsClient() {
			if (running) return false;
			running = isClient = true;
			broadcastsReceived = new Dictionary<string, NetworkBroadcastResult>();
			return true;
		}
		public void StopBroadcast() {
			running = isServer = isClient = false;
			servers.Remove(this);
		}
		public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

		void Update() {
			if (!isClient) return;
			servers.RemoveAll(s => s == null);
			// broadcastInterval is ignored: each other server is heard every frame, all under one
			// fixed address, so broadcastsReceived keeps only the last one, unlike UNET's
			// per-sender keys.
			foreach (var s in servers.ToArray()) {
				if (s == this) continue;
				broadcastsReceived[FromAddress] = new NetworkBroadcastResult { serverAddress = FromAddress, broadcastData = Encoding.Unicode.GetBytes(s.broadcastData) };
				OnReceivedBroadcast(FromAddress, s.broadcastData);
			}
		}
	}
}
