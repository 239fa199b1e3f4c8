// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions (Unity engine, not rebuilt): run by EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = null;
			if (EngineLoop.Has(this, methodName)) routine = EngineLoop.Call(this, methodName) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.stack[0] == routine); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.method == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineLoop.invokes.Add(new EngineLoop.Pending { owner = this, method = methodName, due = Time.now + time }); }
		public void CancelInvoke() { EngineLoop.invokes.RemoveAll(p => p.owner == this); }
		public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(p => p.owner == this && p.method == methodName); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// isDone is set by whoever completes the operation (scene load, UnityWebRequest); a coroutine yielding it waits for it.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal readonly List<IEnumerator> stack = new List<IEnumerator>();
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;
		internal Coroutine() { }
	}
}
