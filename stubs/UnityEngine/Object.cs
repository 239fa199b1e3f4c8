// Stand-in for UnityEngine.Object (Unity engine, not rebuilt): identity, destroyed == null, deferred Destroy, Instantiate (hierarchy clone), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Destroyed objects compare equal to null, and Destroy goes through the engine loop's queue.
	/// Instantiate builds the copied GameObject hierarchy inactive, fills serialized fields by
	/// reflection, keeping references that point outside the copy as they are, then gives the root
	/// the original's active state.
	/// </summary>
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y) { return Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { EngineLoop.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the hierarchy, so a child keeps its whole tree; Unity applies this
			// only to root objects and warns for others.
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, true, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject g in EngineLoop.objects)
			{
				if (!g.activeInHierarchy) continue;
				if (g is T t) found.Add(t);
				foreach (Component c in g.components) if (c is T ct && !c.destroyed) found.Add(ct);
			}
			return found.ToArray();
		}

		// Clone: new components (constructors run), serialized fields copied with references into the clone re-pointed, then Awake/OnEnable.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { var copy = (Object)original.MemberwiseClone(); copy.id = ++nextId; return copy; }
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			if (place) { root.transform.position = position; root.transform.rotation = rotation; }
			foreach (var pair in map)
			{
				if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabledField = b.enabledField;
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			}
			root.SetActive(src.activeSelf);
			return map[original];
		}

		static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name);
			g.m_ActiveSelf = false;
			g.tag = s.tag;
			g.layer = s.layer;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach (Component c in s.components)
				if (!(c is Transform) && !c.destroyed) map[c] = g.AddComponent(c.GetType());
			foreach (Transform t in s.transform.children)
			{
				GameObject k = CloneTree(t.gameObject, map);
				k.transform.SetParent(g.transform, false);
				k.m_ActiveSelf = t.gameObject.m_ActiveSelf;
			}
			return g;
		}

		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly object Skip = new object();

		static bool Bookkeeping(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
		}

		// Engine types copy all their fields; game types copy what Unity serializes (public or [SerializeField]).
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = to.GetType(); t != null && t != typeof(object) && t != typeof(ValueType) && !Bookkeeping(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool all = t.Assembly == engine;
					if (!all && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))) continue;
					object v = Copy(f.GetValue(from), map, all, depth);
					if (v != Skip) f.SetValue(to, v);
				}
		}

		static object Copy(object v, Dictionary<Object, Object> map, bool all, int depth)
		{
			// A null field stays null in the clone, whereas Unity's serializer fills a null field
			// of a plain serializable class with a fresh instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (depth > 10) return Skip;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				var a = (Array)v;
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = Copy(a.GetValue(i), map, all, depth + 1); if (e == Skip) return Skip; n.SetValue(e, i); }
				return n;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || all && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object n = Activator.CreateInstance(t);
				if (v is IDictionary d)
					foreach (DictionaryEntry e in d) ((IDictionary)n)[Copy(e.Key, map, all, depth + 1)] = Copy(e.Value, map, all, depth + 1);
				else
					foreach (object e in (IList)v) { object c = Copy(e, map, all, depth + 1); if (c == Skip) return Skip; ((IList)n).Add(c); }
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Assembly != typeof(object).Assembly)
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return all || t.IsValueType && t.Assembly == engine ? v : Skip;
		}
	}
}
