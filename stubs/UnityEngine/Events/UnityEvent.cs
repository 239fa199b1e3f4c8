// Stand-in for UnityEngine.Events (Unity engine, not rebuilt): actions and events whose listeners run in turn, each one's exception logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		/// <summary>
		/// Only listeners added at run time exist here, and there are no persistent listeners set
		/// in the inspector as in Unity.
		/// </summary>
		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
				try { call(); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray())
				try { call(arg0); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
