// Part of the Unity engine stand-in: GameObject, with components, activation, lookup and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		Transform transformValue;

		public int layer;
		public string tag = "Untagged";
		public bool isStatic;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Engine.BuildingAsset;
			transformValue = new Transform();
			AttachComponent(transformValue);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformValue; } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = transformValue; t != null; t = t.parentValue)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		// Unity 4 semantics of the older property: reads the hierarchy state, writes SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			List<GameObject> affected = new List<GameObject>();
			CollectActiveChanges(affected, value);
			activeSelfValue = value;
			Engine.ActivationChanged(affected, value);
		}

		// Gathers the objects whose activeInHierarchy flips when this object's flag changes.
		void CollectActiveChanges(List<GameObject> list, bool value)
		{
			bool parentActive = transformValue.parentValue == null || transformValue.parentValue.gameObject.activeInHierarchy;
			if (!parentActive) return;
			CollectSubtree(this, list, true);
		}

		static void CollectSubtree(GameObject go, List<GameObject> list, bool root)
		{
			if (!root && !go.activeSelfValue) return;
			list.Add(go);
			foreach (Transform child in go.transformValue.children.ToArray()) CollectSubtree(child.gameObject, list, false);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transformValue.children.ToArray()) child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// Components --------------------------------------------------------------------------

		internal void AttachComponent(Component c)
		{
			c.gameObjectValue = this;
			c.name = name;
			components.Add(c);
		}

		public Component AddComponent(Type type)
		{
			if (type == null) return null;
			Component c;
			if (typeof(Transform).IsAssignableFrom(type)) return transformValue;
			c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(c);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Engine.ComponentAdded(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			return AddComponent(Engine.FindType(className));
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			Type t = Engine.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T>() where T : Component
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c);
		}

		public Component GetComponentInChildren(Type type)
		{
			if (activeInHierarchy || isAsset)
			{
				Component c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (Transform child in transformValue.children)
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeSelfValue && !isAsset) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in transformValue.children) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
		public Light light { get { return (Light)GetComponent(typeof(Light)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
		public ParticleEmitter particleEmitter { get { return (ParticleEmitter)GetComponent(typeof(ParticleEmitter)); } }

		// Messages ----------------------------------------------------------------------------

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			// The options argument is never read, so nothing is logged when no object in the
			// hierarchy has a receiver, whereas Unity logs an error in that case under
			// RequireReceiver.
			if (!activeInHierarchy) return;
			Engine.Send(this, methodName, parameter);
			foreach (Transform child in transformValue.children.ToArray())
				child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Here too the options argument is ignored and no error is logged for a missing
			// receiver, unlike Unity under RequireReceiver.
			for (Transform t = transformValue; t != null; t = t.parentValue) Engine.Send(t.gameObject, methodName, value);
		}

		// Lookup ------------------------------------------------------------------------------

		// Finds an active object by name, or by a path "a/b/c" from a root object.
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.transformValue.parentValue != null || go.name != parts[0] || !go.activeInHierarchy) continue;
					Transform t = go.transformValue.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined matches nothing and gives an empty array in this stub, where
		/// Unity throws a UnityException; the single-object lookups above go through here and so
		/// behave the same way.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			MeshFilter mf = go.AddComponent<MeshFilter>();
			mf.mesh = Mesh.Primitive(type);
			go.AddComponent<MeshRenderer>();
			// Plane and Quad get a flat BoxCollider here, where Unity gives them a MeshCollider,
			// and Cylinder falls to the default BoxCollider, where Unity gives it a
			// CapsuleCollider.
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
				case PrimitiveType.Plane:
					BoxCollider plane = go.AddComponent<BoxCollider>();
					plane.size = new Vector3(10f, 0f, 10f);
					break;
				case PrimitiveType.Quad:
					BoxCollider quad = go.AddComponent<BoxCollider>();
					quad.size = new Vector3(1f, 1f, 0f);
					break;
				default: go.AddComponent<BoxCollider>(); break;
			}
			return go;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transformValue.children.ToArray()) child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray()) Engine.ComponentDestroyed(c, wasActive);
			if (transformValue.parentValue != null) transformValue.parentValue.children.Remove(transformValue);
			transformValue.parentValue = null;
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			Engine.Unregister(this);
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
