// Stand-in for Unity's colliders (Collider, BoxCollider, MeshCollider, SphereCollider), Rigidbody and Joint: shapes for bounds and ray casts, no simulation.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }

		// The shape as a local box; a MeshCollider is a quad in the local XY plane.
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		/// <summary>The world axis-aligned box around the shape; empty when disabled or inactive.</summary>
		public Bounds bounds
		{
			get
			{
				if (!Live) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds local = LocalBox;
				Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 min = local.min, max = local.max;
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				}
				return world;
			}
		}

		static float Axis(Vector3 v, int a) { return a == 0 ? v.x : a == 1 ? v.y : v.z; }

		/// <summary>Slab test of the ray against the local box (a flat box is hit on its plane).</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!Live) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Bounds box = LocalBox;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int a = 0; a < 3; a++)
			{
				float oa = Axis(o, a), da = Axis(d, a), lo = Axis(box.min, a), hi = Axis(box.max, a);
				if (Math.Abs(da) < 1e-12f)
				{
					if (oa < lo || oa > hi) return false;
					continue;
				}
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			if (tMax < tMin || tMax < 0f) return false;
			float t = Math.Max(tMin, 0f);
			Vector3 local = o + d * t;
			Vector3 world = transform.TransformPoint(local);
			float dist = (world - ray.origin).magnitude;
			if (dist > maxDistance) return false;
			Vector3 size = box.size;
			hitInfo.point = world;
			hitInfo.distance = dist;
			hitInfo.collider = this;
			hitInfo.normal = -ray.direction;
			if (this is MeshCollider)
				hitInfo.textureCoord = new Vector2(size.x > 0f ? (local.x - box.min.x) / size.x : 0f, size.y > 0f ? (local.y - box.min.y) / size.y : 0f);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * (radius * 2f)); } }
	}

	/// <summary>Treated as a quad: the XY extent of its mesh (or of the MeshFilter's), else Unity's unit quad; texture coordinates run 0..1 across it.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;

		internal override Bounds LocalBox
		{
			get
			{
				Mesh mesh = sharedMesh;
				if (mesh == null) { MeshFilter f = GetComponent<MeshFilter>(); if (f != null) mesh = f.sharedMesh; }
				if (mesh == null || mesh.vertices.Length == 0) return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
				Bounds b = new Bounds(mesh.vertices[0], Vector3.zero);
				foreach (Vector3 v in mesh.vertices) b.Encapsulate(v);
				return b;
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 inertiaTensor = Vector3.one;
		public Vector3 velocity;
		public float mass = 1f;
		public void AddForce(Vector3 force) { }
		public void AddForce(float x, float y, float z) { }
		public void WakeUp() { }
		public void Sleep() { }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
	}
}
