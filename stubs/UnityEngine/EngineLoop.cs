// Host API of the engine stand-in (not part of Unity): the world, the frame loop and message dispatch that Unity's player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Pending { public MonoBehaviour owner; public string method; public double due; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Action> atFrameEnd = new List<Action>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static bool inFrame;

		public static bool quitRequested;
		internal static event Action WorldReset;

		public static void RunFrames(int frames, float deltaTime = 0.02f)
		{
			// Stops before the next frame once Application.Quit has set quitRequested. Reset
			// clears the flag again.
			for (int i = 0; i < frames && !quitRequested; i++)
			{
				inFrame = true;
				try { Frame(deltaTime); }
				finally { inFrame = false; }
			}
		}

		static void Frame(float dt)
		{
			Time.frameCount++;
			Time.now += dt;
			Time.deltaTime = dt;
			// Any fixedDeltaTime a script sets is overwritten by the frame step, and FixedUpdate
			// below runs exactly once per frame. Unity instead runs FixedUpdate zero or more times
			// per frame on its own fixed step.
			Time.fixedDeltaTime = dt;
			Input.NextFrame();
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.live && !m.started && !m.destroyed) { m.started = true; if (Call(m, "Start") is IEnumerator e) StartCoroutine(m, e, null); }
			Each("FixedUpdate");
			Physics2D.Simulate(dt);
			Each("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c)) Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (Pending p in invokes.ToArray())
			{
				if (p.due > Time.now + 1e-6 || !invokes.Remove(p) || p.owner.destroyed) continue;
				if (Has(p.owner, p.method)) Call(p.owner, p.method);
				else Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
			}
			Each("LateUpdate");
			Flush();
		}

		// End of frame: pending destroys, then scene loads asked for during the frame.
		static void Flush()
		{
			while (doomed.Count > 0 || atFrameEnd.Count > 0)
			{
				while (doomed.Count > 0)
				{
					Object[] batch = doomed.ToArray();
					doomed.Clear();
					foreach (Object o in batch) DestroyNow(o);
				}
				if (atFrameEnd.Count > 0) { Action a = atFrameEnd[0]; atFrameEnd.RemoveAt(0); a(); }
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(m => m.destroyed);
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) Kill(g);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); atFrameEnd.Clear(); doomed.Clear();
			Time.now = 0; Time.frameCount = 0; Time.deltaTime = 0f; Time.fixedDeltaTime = 0.02f;
			quitRequested = false;
			Input.Clear();
			Screen.Clear();
			PlayerPrefs.Clear();
			SceneManager.Clear();
			WorldReset?.Invoke();
		}

		// A GameObject outside the scene: no messages, not found, survives scene loads; Instantiate makes live copies.
		public static GameObject Prefab(string name) { var g = new GameObject(name); g.prefab = true; return g; }

		static void Each(string message)
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.live && m.started && !m.destroyed) Call(m, message);
		}

		// --- messages ---
		static MethodInfo[] Lookup(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) list.Add(mi);
			return methods[(type, name)] = list.ToArray();
		}

		static MethodInfo Pick(MonoBehaviour m, string name, int args)
		{
			foreach (MethodInfo mi in Lookup(m.GetType(), name)) if (mi.GetParameters().Length == args) return mi;
			return null;
		}

		internal static bool Has(MonoBehaviour m, string name) { return Pick(m, name, 0) != null; }

		// Calls a parameterless message if the script has it; an exception is logged and the loop goes on.
		internal static object Call(MonoBehaviour m, string name)
		{
			MethodInfo mi = Pick(m, name, 0);
			return mi == null ? null : Invoke(m, mi, null);
		}

		internal static void Send(MonoBehaviour m, string name, object value)
		{
			MethodInfo one = Pick(m, name, 1), none = Pick(m, name, 0);
			if (one != null && (value != null || none == null)) Invoke(m, one, new[] { value });
			else if (none != null) Invoke(m, none, null);
		}

		static object Invoke(MonoBehaviour m, MethodInfo mi, object[] args)
		{
			try { return mi.Invoke(m, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// --- activation ---
		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (was == now) return;
			if (now) Activate(g); else Deactivate(g);
		}

		static void Activate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed && g.activeInHierarchy) Wake(m);
			foreach (Transform t in g.transform.children.ToArray())
				if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m) { Sleep(m); StopCoroutines(m, k => true); }
			foreach (Transform t in g.transform.children.ToArray())
				if (t.gameObject.m_ActiveSelf) Deactivate(t.gameObject);
		}

		// Awake once, then OnEnable if enabled (the object is active).
		internal static void Wake(MonoBehaviour m)
		{
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.enabled && !m.live && !m.destroyed && m.gameObject.activeInHierarchy) { m.live = true; Call(m, "OnEnable"); }
		}

		static void Sleep(MonoBehaviour m) { if (m.live) { m.live = false; Call(m, "OnDisable"); } }

		internal static void EnabledChanged(MonoBehaviour m)
		{
			if (!m.enabled) Sleep(m);
			else if (m.awoken && m.gameObject.activeInHierarchy) Wake(m);
		}

		// --- destroy ---
		internal static void QueueDestroy(Object o)
		{
			if (o != null && !doomed.Contains(o)) doomed.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject g)
			{
				var all = new List<GameObject>();
				Gather(g, all);
				foreach (GameObject x in all) foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour m) Sleep(m);
				foreach (GameObject x in all) foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.destroyed) Call(m, "OnDestroy");
				g.transform.Detach();
				foreach (GameObject x in all) Kill(x);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour m) { Sleep(m); if (m.awoken) Call(m, "OnDestroy"); }
				c.gameObject.components.Remove(c);
				Kill(c);
			}
			else o.destroyed = true;
		}

		static void Gather(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform t in g.transform.children) Gather(t.gameObject, into);
		}

		static void Kill(Object o)
		{
			o.destroyed = true;
			if (o is GameObject g) foreach (Component c in g.components) Kill(c);
			if (o is MonoBehaviour m) { StopCoroutines(m, k => true); invokes.RemoveAll(p => (object)p.owner == m); }
		}

		// --- coroutines ---
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, method = method };
			c.stack.Add(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines) if ((object)c.owner == owner && !c.done && which(c)) c.done = true;
		}

		// Runs the routine to its next yield; a yielded IEnumerator runs nested, other values are waited on.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator e = c.stack[c.stack.Count - 1];
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.RemoveAt(c.stack.Count - 1);
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator inner) { c.stack.Add(inner); continue; }
				c.wait = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds w) c.until = Time.now + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (c.frame >= Time.frameCount) return false;
			if (c.wait is WaitForSeconds) return Time.now + 1e-6 >= c.until;
			if (c.wait is Coroutine k) return k.done;
			if (c.wait is AsyncOperation a) return a.isDone;
			// Every other yielded value, null included and whatever its type, resumes the routine
			// in the next frame's coroutine pass after Update. No value gives end-of-frame or
			// fixed-step timing as Unity can.
			return true;
		}
	}
}
