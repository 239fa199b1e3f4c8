// Stand-in for UnityEngine.Networking.NetworkBehaviour and the UNET attributes (not rebuilt): no weaver; RPCs and commands go in-process to the delegate registered for their hash.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking {
	public class NetworkBehaviour : MonoBehaviour {
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
		static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> invokers = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

		NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
		public bool isServer { get { var i = Identity; return i != null && i.isServer; } }
		public bool isClient { get { var i = Identity; return i != null && i.isClient; } }
		public bool isLocalPlayer { get { var i = Identity; return i != null && i.isLocalPlayer; } }
		public NetworkInstanceId netId { get { var i = Identity; return i != null ? i.netId : default(NetworkInstanceId); } }

		protected uint syncVarDirtyBits { get; private set; }

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit) {
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			fieldValue = value;
			syncVarDirtyBits |= dirtyBit;
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }

		protected static void RegisterRpcDelegate(Type invokeClass, int hash, CmdDelegate func) { invokers[hash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }
		protected static void RegisterCommandDelegate(Type invokeClass, int hash, CmdDelegate func) { invokers[hash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }

		/// <summary>
		/// channelId is ignored, and Deliver runs the receiver at once on the one local object with
		/// the message's netId. So a ClientRpc runs once, not on each client as in UNET, and a
		/// Command has already run when the send returns.
		/// </summary>
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName) { Deliver(writer, rpcName); }
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) { Deliver(writer, cmdName); }

		// The message is: short size, short msgType, packed hash, netId, args. The reader is handed over at the args.
		static void Deliver(NetworkWriter writer, string messageName) {
			var reader = new NetworkReader(writer.ToArray());
			reader.ReadInt16();
			reader.ReadInt16();
			int hash = (int)reader.ReadPackedUInt32();
			NetworkInstanceId id = reader.ReadNetworkId();
			KeyValuePair<Type, CmdDelegate> inv;
			if (!invokers.TryGetValue(hash, out inv)) { Debug.LogError("Found no receiver for incoming [" + messageName + "] on " + id); return; }
			GameObject obj = ClientScene.FindLocalObject(id);
			if (obj == null) { Debug.LogWarning("[" + messageName + "] sent to an object that is not spawned: " + id); return; }
			foreach (var b in obj.GetComponents<NetworkBehaviour>()) {
				if (inv.Key.IsInstanceOfType(b)) { inv.Value(b, reader); return; }
			}
			Debug.LogError("[" + messageName + "] found no " + inv.Key.Name + " on " + obj.name);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }
}
