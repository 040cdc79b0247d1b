// Part of the Unity engine stand-in: Physics. Raycasts and overlaps against the colliders' world
// boxes and spheres with layer masks, trigger enter/exit messages once a frame, and the mouse
// messages (OnMouseEnter/Exit/Down/Up) for the collider under the mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>Whether scene queries hit trigger colliders; true as in Unity 3.5/4's default setting.</summary>
		public static bool raycastsHitTriggers = true;

		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();

		internal static void Register(Collider c) { colliders.Add(c); }
		internal static void Register(Rigidbody rb) { bodies.Add(rb); }

		/// <summary>The colliders that take part now (enabled, on active scene objects) on the layers
		/// of the mask, triggers only when asked, with their world shapes worked out.</summary>
		internal static List<Collider> LiveColliders(int layerMask = AllLayers, bool triggers = true)
		{
			colliders.RemoveAll(c => c.destroyed);
			List<Collider> live = new List<Collider>();
			foreach (Collider c in colliders)
			{
				if (c.isTrigger && !triggers || c.gameObject == null || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.UpdateShape(false)) live.Add(c);
			}
			return live;
		}

		// Raycasts ----------------------------------------------------------------------------

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			List<RaycastHit> hits = Hits(origin, direction, distance, layerMask);
			foreach (RaycastHit hit in hits)
				if (hitInfo.collider == null || hit.distance < hitInfo.distance) hitInfo = hit;
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray.origin, ray.direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		/// <summary>Every hit along the ray, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Hits(origin, direction, distance, layerMask);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
			{
				if (c.Touches(position, radius)) found.Add(c);
			}
			return found.ToArray();
		}

		static List<Collider> Candidates(int layerMask) { return LiveColliders(layerMask, raycastsHitTriggers); }

		// The hits of a ray within the distance on the live colliders of the mask; a short ray
		// looks only at the colliders its reach touches.
		static List<RaycastHit> Hits(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			bool bounded = distance < 1e6f;
			Bounds reach = new Bounds(origin, Vector3.zero);
			if (bounded) reach.Encapsulate(origin + direction * distance);
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit hit;
				if ((!bounded || reach.Intersects(c.worldBox)) && c.Cast(origin, direction, distance, out hit)) hits.Add(hit);
			}
			return hits;
		}

		// Triggers ----------------------------------------------------------------------------

		// A trigger pair: the two colliders, and for each the object of the Rigidbody or
		// CharacterController that moves it (the collider's own object or one of its parents).
		sealed class Contact
		{
			public Collider a, b;
			public GameObject bodyA, bodyB;
		}

		static Dictionary<long, Contact> touching = new Dictionary<long, Contact>();

		/// <summary>Once a frame after LateUpdate: sends OnTriggerExit and OnTriggerEnter to both sides
		/// of every trigger overlap that ended or began, where one side is a trigger and the other
		/// (or the trigger itself) is moved by a Rigidbody or CharacterController.</summary>
		internal static void ProcessTriggers()
		{
			HashSet<GameObject> bodyObjects = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
			bodies.RemoveAll(rb => rb.destroyed);
			foreach (Rigidbody rb in bodies)
				if (rb.IsLive) bodyObjects.Add(rb.gameObject);

			// Triggers, and colliders moved by a body (few: the thief, the guards); static
			// non-trigger colliders never pair, so their shapes are not worked out.
			List<Collider> triggers = new List<Collider>(), movers = new List<Collider>();
			Dictionary<Collider, GameObject> moverBody = new Dictionary<Collider, GameObject>(ReferenceEqualityComparer.Instance);
			colliders.RemoveAll(c => c.destroyed);
			foreach (Collider c in colliders)
			{
				if (c.gameObject == null) continue;
				GameObject body = BodyObject(c, bodyObjects);
				if (!c.isTrigger && body == null || !c.UpdateShape(false)) continue;
				if (c.isTrigger) triggers.Add(c);
				if (body != null) { movers.Add(c); moverBody[c] = body; }
			}

			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			foreach (Collider m in movers)
			{
				foreach (Collider t in triggers)
				{
					if (t == m) continue;
					GameObject tBody;
					moverBody.TryGetValue(t, out tBody);
					if (tBody == moverBody[m] || !Collider.Overlap(m, t)) continue;
					bool mFirst = m.instanceId < t.instanceId;
					long key = mFirst ? ((long)m.instanceId << 32) | (uint)t.instanceId : ((long)t.instanceId << 32) | (uint)m.instanceId;
					if (now.ContainsKey(key)) continue;
					Contact found;
					if (!touching.TryGetValue(key, out found))
						found = mFirst ? new Contact { a = m, b = t, bodyA = moverBody[m], bodyB = tBody } : new Contact { a = t, b = m, bodyA = tBody, bodyB = moverBody[m] };
					now[key] = found;
				}
			}

			List<Contact> exits = new List<Contact>(), enters = new List<Contact>();
			foreach (KeyValuePair<long, Contact> kv in touching)
				if (!now.ContainsKey(kv.Key)) exits.Add(kv.Value);
			foreach (KeyValuePair<long, Contact> kv in now)
				if (!touching.ContainsKey(kv.Key)) enters.Add(kv.Value);
			touching = now;
			// A pair ended by destroying one of its colliders sends no OnTriggerExit, as in Unity.
			foreach (Contact c in exits) if (!c.a.destroyed && !c.b.destroyed) Notify(c, "OnTriggerExit");
			foreach (Contact c in enters) Notify(c, "OnTriggerEnter");
		}

		// The object of the CharacterController or Rigidbody that moves the collider, if any.
		static GameObject BodyObject(Collider c, HashSet<GameObject> bodyObjects)
		{
			if (c is CharacterController) return c.gameObject;
			if (bodyObjects.Count == 0) return null;
			for (Transform t = c.transform; t != null; t = t.parentValue)
				if (bodyObjects.Contains(t.gameObject)) return t.gameObject;
			return null;
		}

		static void Notify(Contact c, string message)
		{
			SendTo(c.a.gameObject, message, c.b);
			if (c.bodyA != null && c.bodyA != c.a.gameObject) SendTo(c.bodyA, message, c.b);
			SendTo(c.b.gameObject, message, c.a);
			if (c.bodyB != null && c.bodyB != c.b.gameObject) SendTo(c.bodyB, message, c.a);
		}

		static void SendTo(GameObject go, string message, object arg)
		{
			if (go != null && go.activeInHierarchy) Engine.Send(go, message, arg);
		}

		// Mouse -------------------------------------------------------------------------------

		static GameObject hovered, pressed;

		/// <summary>Once a frame: OnMouseEnter/OnMouseExit as the collider under the mouse (a ray from
		/// the main camera) changes, OnMouseDown on a left press over it, OnMouseUp on release to the
		/// object that had the press.</summary>
		internal static void ProcessMouse()
		{
			GameObject over = null;
			Camera cam = Camera.main;
			RaycastHit hit;
			if (cam != null && Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, DefaultRaycastLayers))
				over = hit.collider.gameObject;
			if (!ReferenceEquals(over, hovered))
			{
				if (hovered) SendTo(hovered, "OnMouseExit", null);
				hovered = over;
				if (over != null) SendTo(over, "OnMouseEnter", null);
			}
			if (Input.GetMouseButtonDown(0) && over != null)
			{
				pressed = over;
				SendTo(over, "OnMouseDown", null);
			}
			if (Input.GetMouseButtonUp(0) && !ReferenceEquals(pressed, null))
			{
				if (pressed) SendTo(pressed, "OnMouseUp", null);
				pressed = null;
			}
		}
	}
}
