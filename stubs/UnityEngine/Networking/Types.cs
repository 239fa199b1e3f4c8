// Stand-in for UnityEngine.Networking.Types (UNET matchmaker ids, not rebuilt) and the UnityEngine.Networking.NetworkSystem namespace (imported by NetworkManagerBehavior; nothing in it is used).
namespace UnityEngine.Networking.Types {
	public enum NetworkID : ulong { Invalid = ulong.MaxValue }
	public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.NetworkSystem {
	public class EmptyMessage { }
}
