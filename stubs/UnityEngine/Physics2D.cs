// Stand-in for UnityEngine 2D physics (Unity engine, not rebuilt): axis-aligned box and circle colliders, queries, velocity moves and trigger messages; no forces between bodies, no gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Colliders take their world centre and half-extents from transform position and lossy scale.
	/// Queries test the enabled colliders of active objects whose layer passes the mask. A
	/// simulation call moves bodies by velocity, then compares the trigger pairs overlapping now
	/// with the last call's to send enter, stay or exit messages to both objects.
	/// </summary>
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public Bounds bounds { get { Vector2 c = center, h = half; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2 * h.x, 2 * h.y, 0)); } }

		internal Vector2 center { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
		internal abstract bool circle { get; }
		// World half-extents of the box; for a circle, its world radius in both.
		internal abstract Vector2 half { get; }

		internal bool Overlaps(Vector2 c, Vector2 h, bool isCircle)
		{
			Vector2 mc = center, mh = half;
			if (circle && isCircle) return (mc - c).sqrMagnitude <= (mh.x + h.x) * (mh.x + h.x);
			if (!circle && !isCircle) return Math.Abs(mc.x - c.x) <= mh.x + h.x && Math.Abs(mc.y - c.y) <= mh.y + h.y;
			Vector2 bc = circle ? c : mc, bh = circle ? h : mh, cc = circle ? mc : c;
			float r = circle ? mh.x : h.x;
			Vector2 near = new Vector2(Mathf.Clamp(cc.x, bc.x - bh.x, bc.x + bh.x), Mathf.Clamp(cc.y, bc.y - bh.y, bc.y + bh.y));
			return (near - cc).sqrMagnitude <= r * r;
		}
		internal bool Overlaps(Collider2D o) { return Overlaps(o.center, o.half, o.circle); }

		// Distance along the unit direction d at which the ray from o enters this shape (0 if o is inside), or -1.
		internal float RayEnter(Vector2 o, Vector2 d)
		{
			Vector2 c = center, h = half;
			if (circle)
			{
				Vector2 m = o - c;
				float b = Vector2.Dot(m, d), q = m.sqrMagnitude - h.x * h.x;
				if (q <= 0) return 0;
				float disc = b * b - q;
				if (b > 0 || disc < 0) return -1;
				return -b - (float)Math.Sqrt(disc);
			}
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 2; i++)
			{
				float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = (i == 0 ? c.x - h.x : c.y - h.y), hi = (i == 0 ? c.x + h.x : c.y + h.y);
				if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return -1; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return -1;
			}
			return tmin;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override bool circle { get { return false; } }
		internal override Vector2 half { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool circle { get { return true; } }
		internal override Vector2 half { get { Vector3 s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); } }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
		public float mass = 1f;
		/// <summary>
		/// Changes velocity at once and also on a kinematic body; Unity applies the force during
		/// the next physics step, so velocity read straight after the call is unchanged, and
		/// kinematic bodies ignore forces.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
		// Inertia is taken as the mass.
		public void AddTorque(float torque) { angularVelocity += torque / mass * Time.fixedDeltaTime * Mathf.Rad2Deg; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		public const int AllLayers = -1;
		static Dictionary<long, Collider2D[]> touching = new Dictionary<long, Collider2D[]>();
		static Physics2D() { EngineLoop.WorldReset += () => touching.Clear(); }

		static List<Collider2D> Live(int mask)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
			return list;
		}

		static Collider2D[] Overlap(Vector2 c, Vector2 h, bool isCircle, int mask)
		{
			return Live(mask).FindAll(x => x.Overlaps(c, h, isCircle)).ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers) { return Overlap(point, new Vector2(radius, radius), true, layerMask); }
		public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b, int layerMask = AllLayers)
		{
			return Overlap((a + b) * 0.5f, new Vector2(Math.Abs(a.x - b.x), Math.Abs(a.y - b.y)) * 0.5f, false, layerMask);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = AllLayers)
		{
			RaycastHit2D hit = new RaycastHit2D();
			Vector2 d = direction.normalized;
			if (d == Vector2.zero) return hit;
			float best = distance;
			foreach (Collider2D c in Live(layerMask))
			{
				float t = c.RayEnter(origin, d);
				if (t >= 0 && t <= best && (hit.collider == null || t < hit.distance)) { best = t; hit.collider = c; hit.distance = t; hit.point = origin + d * t; }
			}
			return hit;
		}

		// One fixed step: bodies move by velocity, then trigger messages for trigger vs body-collider pairs.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
			{
				Transform t = rb.transform;
				t.position += (Vector3)(rb.velocity * dt);
				if (rb.angularVelocity != 0) t.rotation = Quaternion.AngleAxis(rb.angularVelocity * dt, Vector3.forward) * t.rotation;
			}
			List<Collider2D> all = Live(AllLayers);
			var now = new Dictionary<long, Collider2D[]>();
			foreach (Collider2D a in all)
			{
				if (!a.isTrigger) continue;
				Rigidbody2D ra = a.attachedRigidbody;
				foreach (Collider2D b in all)
				{
					Rigidbody2D rb = b.attachedRigidbody;
					// A pair needs a body on at least one side, and not the same body on both.
					if ((rb == null && ra == null) || rb == ra || b.gameObject == a.gameObject || !a.Overlaps(b)) continue;
					int ia = a.GetInstanceID(), ib = b.GetInstanceID();
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					if (!now.ContainsKey(key)) now[key] = new[] { a, b };
				}
			}
			var old = touching;
			touching = now;
			foreach (var kv in old)
				if (!now.ContainsKey(kv.Key)) Send("OnTriggerExit2D", kv.Value);
			foreach (var kv in now)
				Send(old.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D", kv.Value);
		}

		static void Send(string message, Collider2D[] pair)
		{
			if (pair[0] != null) pair[0].gameObject.SendMessage(message, pair[1]);
			if (pair[1] != null) pair[1].gameObject.SendMessage(message, pair[0]);
		}
	}
}
