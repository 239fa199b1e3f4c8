// Stand-in for UnityEngine.GameObject (Unity engine, not rebuilt): active state, components, lookups, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_ActiveSelf = true, prefab, keep;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			EngineLoop.objects.Add(this);
		}

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return !destroyed && ActiveChain && !transform.root.gameObject.prefab; } }
		internal bool ActiveChain { get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.ActiveChain); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			EngineLoop.ActiveChanged(this, was);
		}


		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour m)
			{
				EngineLoop.behaviours.Add(m);
				if (activeInHierarchy) EngineLoop.Wake(m);
			}
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
		public T[] GetComponents<T>() { var r = new List<T>(); foreach (Component c in components) if (c is T t && !c.destroyed) r.Add(t); return r.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { var r = new List<T>(); Collect(r, includeInactive, true); return r.Count > 0 ? r[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var r = new List<T>(); Collect(r, includeInactive, false); return r.ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.ActiveChain) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		// Depth-first, self first; inactive objects skipped unless asked.
		void Collect<T>(List<T> into, bool inactive, bool one)
		{
			if (!inactive && !ActiveChain) return;
			foreach (Component c in components)
				if (c is T t && !c.destroyed) { into.Add(t); if (one) return; }
			foreach (Transform k in transform.children.ToArray())
			{
				k.gameObject.Collect(into, inactive, one);
				if (one && into.Count > 0) return;
			}
		}

		public void SendMessage(string methodName, object value = null)
		{
			// An inactive object gets nothing, and a message that no script handles is silently
			// dropped, whereas Unity's default logs an error.
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed) EngineLoop.Send(m, methodName, value);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in EngineLoop.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var r = new List<GameObject>();
			// Any tag string is accepted, and a tag that is not defined simply gives an empty
			// array, whereas Unity throws for it.
			foreach (GameObject g in EngineLoop.objects) if (g.tag == tag && g.activeInHierarchy) r.Add(g);
			return r.ToArray();
		}
	}
}
