// Stand-in for UnityEngine.Transform (Unity engine, not rebuilt): local TRS, hierarchy, world values composed from the parents.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform m_Parent;

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.ToWorld(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.ToLocal(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		/// <summary>
		/// Parent and local scales are multiplied axis by axis here, ignoring rotation. Unity
		/// derives lossyScale from the world matrix, so a rotated child under a parent with uneven
		/// scale gets a different value there.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		// Child by name; a path "a/b" goes down level by level.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if ((object)p == m_Parent) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				localScale = p == null ? ws : Divide(ws, p.lossyScale);
			}
			EngineLoop.ActiveChanged(gameObject, was);
		}

		internal void Detach() { if (m_Parent != null) m_Parent.children.Remove(this); m_Parent = null; }

		Vector3 ToWorld(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_Parent == null ? q : m_Parent.ToWorld(q);
		}

		Vector3 ToLocal(Vector3 w)
		{
			Vector3 q = m_Parent == null ? w : m_Parent.ToLocal(w);
			return Divide(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
