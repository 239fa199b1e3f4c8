// Stand-in for UnityEngine.Networking.Match (Unity's matchmaker service, not rebuilt): the matches hosted in this process, listed at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match {
	public class MatchInfoSnapshot {
		public string name;
		public NetworkID networkId;
		public int currentSize, maxSize;
		internal NetworkManager host;
	}

	public class NetworkMatch : MonoBehaviour {
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);
		internal static readonly List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
		static ulong lastId;
		static NetworkMatch() { EngineLoop.WorldReset += matches.Clear; }

		// Calls back before returning, with the matches whose name contains the filter.
		public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback) {
			callback(true, string.Empty, matches.Where(m => string.IsNullOrEmpty(matchNameFilter) || m.name.Contains(matchNameFilter))
				.Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList());
			return null;
		}

		// A host lists its match here (removed when its server stops).
		internal static MatchInfoSnapshot Publish(NetworkManager host, string name, int maxSize) {
			var m = new MatchInfoSnapshot { name = name, networkId = (NetworkID)(++lastId), currentSize = 1, maxSize = maxSize, host = host };
			matches.Add(m);
			return m;
		}
	}
}
