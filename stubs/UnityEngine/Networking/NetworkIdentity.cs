// Stand-in for UnityEngine.Networking.NetworkIdentity and NetworkInstanceId (UNET, not rebuilt): an object's id and its server/client/local-player state in one process.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking {
	public struct NetworkInstanceId {
		readonly uint m_Value;
		public NetworkInstanceId(uint value) { m_Value = value; }
		public uint Value { get { return m_Value; } }
		public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
		public static bool operator ==(NetworkInstanceId c1, NetworkInstanceId c2) { return c1.m_Value == c2.m_Value; }
		public static bool operator !=(NetworkInstanceId c1, NetworkInstanceId c2) { return c1.m_Value != c2.m_Value; }
		public override bool Equals(object obj) { return obj is NetworkInstanceId && ((NetworkInstanceId)obj).m_Value == m_Value; }
		public override int GetHashCode() { return (int)m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}

	public class NetworkIdentity : MonoBehaviour {
		NetworkInstanceId m_NetId;
		bool onServer, startedServer, startedClient;
		// Hooked SyncVars as last synced: UNET calls the hook on every copy when the value changes; with no weaver, the sync (each LateUpdate) notices it.
		Dictionary<(NetworkBehaviour b, FieldInfo f), object> synced;
		// Scene objects are reset when the server stops; objects given to NetworkServer.Spawn are destroyed.
		internal bool sceneObject = true;

		public NetworkInstanceId netId { get { return m_NetId; } }
		public bool isServer { get { return onServer && NetworkServer.active; } }
		public bool isClient { get { return m_NetId.Value != 0 && NetworkClient.active; } }
		public bool isLocalPlayer { get; internal set; }

		// A clone made by Instantiate carries its original's state: drop it.
		void Awake() { if (m_NetId.Value != 0 && NetworkServer.Find(m_NetId) != this) Clear(); }

		// A scene object is spawned when it starts on a running server or client, as UNET spawns scene objects.
		void Start() { if (NetworkServer.active || NetworkClient.active) Register(NetworkServer.active); }

		internal void Register(bool server) {
			if (m_NetId.Value == 0) m_NetId = NetworkServer.Add(this);
			onServer |= server;
			NetworkBehaviour[] bs = GetComponents<NetworkBehaviour>();
			if (isServer && !startedServer) { startedServer = true; foreach (var b in bs) b.OnStartServer(); }
			if (NetworkClient.active && !startedClient) {
				startedClient = true;
				synced = new Dictionary<(NetworkBehaviour b, FieldInfo f), object>();
				foreach (var b in bs) foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.GetCustomAttribute<SyncVarAttribute>()?.hook != null) synced[(b, f)] = f.GetValue(b);
				foreach (var b in bs) b.OnStartClient();
			}
		}

		void LateUpdate() {
			if (synced == null) return;
			foreach (var k in synced.Keys.ToArray()) {
				object v = k.f.GetValue(k.b);
				if (Equals(v, synced[k])) continue;
				synced[k] = v;
				EngineLoop.Send(k.b, k.f.GetCustomAttribute<SyncVarAttribute>().hook, v);
			}
		}

		internal void Clear() {
			m_NetId = default(NetworkInstanceId);
			onServer = startedServer = startedClient = isLocalPlayer = false;
			synced = null;
			sceneObject = true;
		}
	}
}
