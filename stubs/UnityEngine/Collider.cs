// Stand-in for Unity's colliders (Collider, BoxCollider, MeshCollider, SphereCollider), PhysicMaterial, Rigidbody, Joint and SpringJoint: shapes for bounds and ray casts; free bodies fall, follow their spring and bounce off static colliders (boxes, no rotation).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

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

	public class PhysicMaterial : Object
	{
		public float bounciness;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 inertiaTensor = Vector3.one;
		public Vector3 velocity;
		public float mass = 1f;
		Vector3 force;
		public void AddForce(Vector3 force) { this.force += force; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void WakeUp() { }
		public void Sleep() { }

		static float Bounciness(Collider c) { return c.material != null ? c.material.bounciness : 0f; }

		/// <summary>One physics step of a free body: gravity, added forces and a spring joint change the velocity, the body
		/// moves, then leaves the static colliders it overlaps by the shortest way out (so flat colliders in one plane pass each other), its velocity into them reflected
		/// by the average bounciness (below Physics.bounceThreshold it stops).</summary>
		internal void Simulate(float dt)
		{
			Vector3 f = force;
			force = Vector3.zero;
			if (isKinematic) return;
			Vector3 acc = f / mass + (useGravity ? Physics.gravity : Vector3.zero);
			SpringJoint spring = GetComponent<SpringJoint>();
			if (spring != null && spring.connectedBody != null)
				acc += ((spring.connectedBody.transform.position - transform.position) * spring.spring - velocity * spring.damper) / mass;
			velocity += acc * dt;
			transform.position += velocity * dt;
			Collider own = GetComponent<Collider>();
			if (own == null || !own.Live || own.isTrigger) return;
			foreach (Object o in FindObjectsOfType(typeof(Collider)))
			{
				Collider other = (Collider)o;
				if (!other.Live || other.isTrigger || other.GetComponent<Rigidbody>() != null || other.transform.IsChildOf(transform)) continue;
				Bounds a = own.bounds, b = other.bounds;
				if (!a.Intersects(b)) continue;
				int axis = -1;
				float depth = float.PositiveInfinity, sign = 1f;
				for (int i = 0; i < 3; i++)
				{
					float down = a.max[i] - b.min[i], up = b.max[i] - a.min[i];
					if (Math.Min(down, up) < depth) { depth = Math.Min(down, up); axis = i; sign = up < down ? 1f : -1f; }
				}
				Vector3 push = Vector3.zero;
				push[axis] = depth * sign;
				transform.position += push;
				if (velocity[axis] * sign < 0f)
				{
					float v = -velocity[axis] * (Bounciness(own) + Bounciness(other)) / 2f;
					velocity[axis] = Math.Abs(v) < Physics.bounceThreshold ? 0f : v;
				}
			}
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
	}

	public class SpringJoint : Joint
	{
		public float spring = 10f;
		public float damper = 0.2f;
	}
}
