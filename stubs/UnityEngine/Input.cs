// Stand-in for UnityEngine.Input, KeyCode and LayerMask (Unity engine, not rebuilt): keys fed by the host with PressKey/ReleaseKey.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> toPress = new HashSet<KeyCode>(), toRelease = new HashSet<KeyCode>();

		// World coordinates (the stand-in has no camera); set by the host.
		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		// Host feed: a press shows as GetKeyDown in the next frame and stays held until released.
		public static void PressKey(KeyCode key) { toPress.Add(key); }
		public static void ReleaseKey(KeyCode key) { toRelease.Add(key); }

		internal static void NextFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in toPress) if (held.Add(k)) down.Add(k);
			foreach (KeyCode k in toRelease) if (held.Remove(k)) up.Add(k);
			toPress.Clear();
			toRelease.Clear();
		}

		internal static void Clear()
		{
			held.Clear(); down.Clear(); up.Clear(); toPress.Clear(); toRelease.Clear();
			mousePosition = default(Vector3);
		}
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2
	}

	public struct LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Enemy", "Interior" };

		public int value { get; set; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName); }
	}
}
