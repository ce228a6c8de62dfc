// Stand-in for the game engine's physics (UnityEngine): Rigidbody, Box and Sphere colliders as
// axis-aligned bounds, trigger enter/exit messages, Physics.Raycast and Rigidbody.SweepTest.
// Plain integration; a moving body's solid collider is pushed out of static solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1, drag;
		public bool useGravity = true, isKinematic;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Changes velocity at once, scaled by Time.deltaTime, while Unity gathers forces and
		/// applies them at the next fixed physics step. For example, with mass 2 and a frame of
		/// 0.02, a force of 10 adds 0.1 to velocity straight away.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float dt = Time.deltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (dt / mass); break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				default: velocity += force / mass; break;
			}
		}
		public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

		/// <summary>Sweeps this body's bounds along direction; hits the nearest other solid collider.</summary>
		public bool SweepTest(Vector3 direction, out RaycastHit hit, float distance)
		{
			Collider own = collider ?? (Collider)GetComponentInChildren(typeof(Collider));
			Bounds b = own != null ? own.bounds : new Bounds(transform.position, Vector3.zero);
			return Physics.Cast(b.center, direction, b.extents, distance, ~0, gameObject, out hit);
		}
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Intersects(Bounds o)
		{
			return Math.Abs(center.x - o.center.x) <= extents.x + o.extents.x
				&& Math.Abs(center.y - o.center.y) <= extents.y + o.extents.y
				&& Math.Abs(center.z - o.center.z) <= extents.z + o.extents.z;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public abstract Bounds bounds { get; }
		protected Vector3 Scale { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, Scale)); } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get { Vector3 s = Scale; float r = radius * Math.Max(s.x, Math.Max(s.y, s.z)) * 2; return new Bounds(transform.position, new Vector3(r, r, r)); }
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); }
		internal static void Removed(Component c) { touching.RemoveWhere(p => p.Item1 == c || p.Item2 == c); }

		static bool Live(Collider c) { return c.enabled && !c.destroyed && c.go.activeInHierarchy; }

		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in World.Active<Rigidbody>().ToList())
			{
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
				rb.transform.position += rb.velocity * dt;
			}
			Collider[] all = World.Active<Collider>().Where(c => c.enabled).ToArray();
			Collider[] solids = all.Where(c => !c.isTrigger && (c.rigidbody == null || c.rigidbody.isKinematic)).ToArray();
			foreach (Rigidbody rb in World.Active<Rigidbody>().Where(r => !r.isKinematic && r.collider != null && r.collider.enabled && !r.collider.isTrigger).ToList())
				foreach (Collider c in solids)
					if (!c.transform.IsChildOf(rb.transform)) PushOut(rb, c.bounds);
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			// A pair counts once at least one of the two is a trigger, with no rigidbody needed on
			// either. Unity sends trigger messages only when one of the pair has a rigidbody.
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
					if ((all[i].isTrigger || all[j].isTrigger) && all[i].go != all[j].go && bounds[i].Intersects(bounds[j]))
						now.Add(Tuple.Create(all[i], all[j]));
			foreach (Tuple<Collider, Collider> p in touching.Where(p => !now.Contains(p)).ToList())
			{
				touching.Remove(p);
				if (Live(p.Item1) && Live(p.Item2)) Notify("OnTriggerExit", p);
			}
			foreach (Tuple<Collider, Collider> p in now.Where(p => !touching.Contains(p)).ToList())
			{
				if (!Live(p.Item1) || !Live(p.Item2)) continue;
				touching.Add(p);
				Notify("OnTriggerEnter", p);
			}
		}

		// Moves the body out along the axis of least overlap and stops it going further in.
		static void PushOut(Rigidbody rb, Bounds other)
		{
			Bounds b = rb.collider.bounds;
			if (!b.Intersects(other)) return;
			Vector3 d = b.center - other.center, depth = b.extents + other.extents;
			float[] over = { depth.x - Math.Abs(d.x), depth.y - Math.Abs(d.y), depth.z - Math.Abs(d.z) };
			int axis = over[0] <= over[1] && over[0] <= over[2] ? 0 : over[1] <= over[2] ? 1 : 2;
			Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
			float side = Vector3.Dot(d, n) >= 0 ? 1 : -1;
			rb.transform.position += n * (over[axis] * side);
			float into = Vector3.Dot(rb.velocity, n) * side;
			if (into < 0) rb.velocity -= n * (into * side);
		}

		static void Notify(string message, Tuple<Collider, Collider> p)
		{
			World.Send(p.Item1.go, message, p.Item2, true, false);
			if (Live(p.Item1) && Live(p.Item2)) World.Send(p.Item2.go, message, p.Item1, true, false);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			return Cast(origin, direction, Vector3.zero, distance, layerMask, null, out hit);
		}

		internal static bool Cast(Vector3 origin, Vector3 direction, Vector3 extents, float distance, int layerMask, GameObject ignore, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = float.PositiveInfinity;
			foreach (Collider c in World.Active<Collider>())
			{
				// Trigger colliders are skipped in every cast. Unity's raycasts hit triggers
				// unless told otherwise.
				if (!c.enabled || c.isTrigger || (layerMask & (1 << c.go.layer)) == 0) continue;
				if (ignore != null && (c.go == ignore || c.transform.IsChildOf(ignore.transform))) continue;
				Bounds b = c.bounds;
				b.extents += extents;
				float t;
				if (!Enter(origin, d, b, out t) || t > distance || t >= best) continue;
				best = t;
				hit.collider = c; hit.distance = t; hit.point = origin + d * t;
			}
			return hit.collider != null;
		}

		static bool Enter(Vector3 o, Vector3 d, Bounds b, out float t)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { b.min.x, b.min.y, b.min.z }, maxs = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-8f) { if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; } continue; }
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			t = tmin;
			return tmax >= tmin && tmin >= 0;
		}
	}
}
