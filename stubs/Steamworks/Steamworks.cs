// Stand-in for Steamworks.NET (the Steam sign-in service, not rebuilt): a plain stand-in where the signed-in user is the machine's user, online, with no friends.
using System;

namespace Steamworks {
	public struct CSteamID {
		public ulong m_SteamID;
		public CSteamID(ulong id) { m_SteamID = id; }
		public override string ToString() { return m_SteamID.ToString(); }
		public override bool Equals(object obj) { return obj is CSteamID && ((CSteamID)obj).m_SteamID == m_SteamID; }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
		public static bool operator !=(CSteamID x, CSteamID y) { return x.m_SteamID != y.m_SteamID; }
	}

	public enum EPersonaState { k_EPersonaStateOffline = 0, k_EPersonaStateOnline = 1 }
	public enum EFriendRelationship { k_EFriendRelationshipNone = 0, k_EFriendRelationshipFriend = 3 }

	public static class SteamAPI {
		public static bool Init() { return true; }
	}

	public static class SteamUser {
		// An individual-account id whose low 32 bits are an FNV-1a hash of the user name (stable across runs).
		public static CSteamID GetSteamID() {
			ulong h = 14695981039346656037UL;
			foreach (char c in Environment.UserName) h = (h ^ c) * 1099511628211UL;
			return new CSteamID(76561197960265728UL + (h & 0xFFFFFFFFUL));
		}
	}

	public static class SteamFriends {
		public static string GetPersonaName() { return Environment.UserName; }
		public static string GetFriendPersonaName(CSteamID steamIDFriend) { return steamIDFriend == SteamUser.GetSteamID() ? Environment.UserName : string.Empty; }
		public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend) {
			return steamIDFriend == SteamUser.GetSteamID() ? EPersonaState.k_EPersonaStateOnline : EPersonaState.k_EPersonaStateOffline;
		}
		public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend) { return EFriendRelationship.k_EFriendRelationshipNone; }
	}
}
