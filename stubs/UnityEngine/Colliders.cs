// Part of the Unity engine stand-in: colliders (Box, Sphere, Capsule, Mesh) as world-aligned boxes
// or spheres, with 90-degree turns respected and other turns taken as the enclosing box.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		static Transform[] chain = new Transform[16];

		bool enabledValue = true;

		public bool isTrigger;

		// The world shape, as last worked out by UpdateShape: a box, or a sphere with its box.
		internal Bounds worldBox;
		internal bool isSphere;
		internal Vector3 sphereCenter;
		internal float sphereRadius;

		public Collider() { Physics.Register(this); }

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		/// <summary>The world-aligned box enclosing the collider.</summary>
		public Bounds bounds
		{
			get
			{
				UpdateShape(true);
				return worldBox;
			}
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentValue)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>Casts a ray against this collider alone (triggers included, layers ignored).</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return UpdateShape(false) && Cast(ray.origin, ray.direction, distance, out hitInfo);
		}

		/// <summary>Works out the world shape in one walk up the hierarchy, as the transform places it
		/// (position, rotation, lossyScale), and tells whether the collider takes part in physics:
		/// enabled, on an active scene object, not a prefab asset. Without always, a collider that
		/// does not take part keeps its old shape.</summary>
		internal bool UpdateShape(bool always)
		{
			GameObject go = gameObjectValue;
			if (go == null) return false;
			bool live = enabledValue && !destroyed && !go.destroyed && !go.isAsset;
			int n = 0;
			for (Transform t = go.transform; t != null; t = t.parentValue)
			{
				if (!t.gameObject.activeSelf) live = false;
				if (n == chain.Length) Array.Resize(ref chain, n * 2);
				chain[n++] = t;
			}
			if (!live && !always) return false;
			Vector3 pos = Vector3.zero, scale = Vector3.one;
			Quaternion rot = Quaternion.identity;
			for (int i = n - 1; i >= 0; i--)
			{
				Transform t = chain[i];
				pos = rot * Vector3.Scale(scale, t.localPosition) + pos;
				rot = rot * t.localRotation;
				scale = Vector3.Scale(scale, t.localScale);
			}
			isSphere = false;
			SetShape(pos, rot, scale);
			return live;
		}

		internal virtual void SetShape(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			worldBox = new Bounds(position, Vector3.zero);
		}

		// The local box (center, size) placed in the world; a turned box gives the box enclosing it,
		// which is exact for 90-degree turns.
		internal void SetBox(Vector3 position, Quaternion rotation, Vector3 scale, Vector3 center, Vector3 size)
		{
			Vector3 e = Abs(Vector3.Scale(size * 0.5f, scale));
			Vector3 ext = Abs(Snap(rotation * Vector3.right)) * e.x + Abs(Snap(rotation * Vector3.up)) * e.y + Abs(Snap(rotation * Vector3.forward)) * e.z;
			worldBox = new Bounds(rotation * Vector3.Scale(center, scale) + position, ext * 2f);
		}

		// Casts a ray (normalized direction) against the shape worked out last, within maxDistance.
		internal bool Cast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float t;
			Vector3 normal;
			bool found = isSphere ? RaySphere(origin, direction, sphereCenter, sphereRadius, out t, out normal) : RayBox(origin, direction, worldBox, out t, out normal);
			if (!found || t > maxDistance) return false;
			hit.point = origin + direction * t;
			hit.normal = normal;
			hit.distance = t;
			hit.colliderValue = this;
			return true;
		}

		// Slab test; a ray that starts inside the box, or runs along a face, does not hit it (as in Unity).
		static bool RayBox(Vector3 o, Vector3 d, Bounds box, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 mn = box.min, mx = box.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] <= mn[i] || o[i] >= mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			distance = tmin;
			normal[axis] = d[axis] > 0f ? -1f : 1f;
			return true;
		}

		// A ray that starts inside the sphere does not hit it.
		static bool RaySphere(Vector3 o, Vector3 d, Vector3 center, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 m = o - center;
			float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - radius * radius;
			if (c <= 0f || b > 0f) return false;
			float disc = b * b - c;
			if (disc < 0f) return false;
			distance = -b - (float)Math.Sqrt(disc);
			normal = radius > 0f ? (o + d * distance - center) / radius : -d;
			return true;
		}

		// Whether the shapes worked out last touch or overlap.
		internal static bool Overlap(Collider a, Collider b)
		{
			if (a.isSphere && b.isSphere) return (a.sphereCenter - b.sphereCenter).sqrMagnitude <= (a.sphereRadius + b.sphereRadius) * (a.sphereRadius + b.sphereRadius);
			if (a.isSphere) return b.worldBox.SqrDistance(a.sphereCenter) <= a.sphereRadius * a.sphereRadius;
			if (b.isSphere) return a.worldBox.SqrDistance(b.sphereCenter) <= b.sphereRadius * b.sphereRadius;
			return a.worldBox.Intersects(b.worldBox);
		}

		internal bool Touches(Vector3 point, float radius)
		{
			if (isSphere) return (sphereCenter - point).sqrMagnitude <= (sphereRadius + radius) * (sphereRadius + radius);
			return worldBox.SqrDistance(point) <= radius * radius;
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		static Vector3 Snap(Vector3 v)
		{
			for (int i = 0; i < 3; i++)
				if (Math.Abs(v[i]) < 1e-5f) v[i] = 0f;
			return v;
		}

		internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Vector3 extents
		{
			get { return size * 0.5f; }
			set { size = value * 2f; }
		}

		internal override void SetShape(Vector3 position, Quaternion rotation, Vector3 scale) { SetBox(position, rotation, scale, center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override void SetShape(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			isSphere = true;
			sphereCenter = rotation * Vector3.Scale(center, scale) + position;
			sphereRadius = radius * MaxAbs(scale);
			worldBox = new Bounds(sphereCenter, Vector3.one * (2f * sphereRadius));
		}
	}

	/// <summary>A capsule, taken as the box around it along its direction (0 = x, 1 = y, 2 = z).</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override void SetShape(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Vector3 size = Vector3.one * (2f * radius);
			size[direction] = Math.Max(height, 2f * radius);
			SetBox(position, rotation, scale, center, size);
		}
	}

	/// <summary>A mesh collider, taken as the box of its mesh's bounds (a unit box without a mesh).</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override void SetShape(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null)
			{
				MeshFilter filter = gameObject.GetComponent<MeshFilter>();
				if (filter != null) mesh = filter.sharedMesh;
			}
			Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			SetBox(position, rotation, scale, local.center, local.size);
		}
	}
}
