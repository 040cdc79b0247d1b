// Part of the Unity engine stand-in: the host. It keeps the scene's objects, runs Unity's life
// cycle (Awake, OnEnable, Start, Update, coroutines, LateUpdate, triggers, OnPostRender, OnGUI,
// OnDisable, OnDestroy), holds the scene and resource registries and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> resourceBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> builtResources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static int deferDepth;
		static string pendingScene;

		internal static bool BuildingAsset;

		/// <summary>Exceptions thrown by scripts, as Unity logs them and goes on.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Runs after the frame's updates, before OnGUI: physics triggers hook in here.</summary>
		public static event Action AfterLateUpdate;

		/// <summary>Called at the start of each frame, before input is read by scripts.</summary>
		public static event Action BeforeFrame;

		// Settings ----------------------------------------------------------------------------

		public static string ServerUrl { get { return Setting("GAME_SERVER", "http://127.0.0.1:8088"); } }

		public static string DataFolder
		{
			get
			{
				string path = System.IO.Path.GetFullPath(Setting("GAME_DATA", "data"));
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		internal static RuntimePlatform Platform
		{
			get
			{
				RuntimePlatform p;
				return Enum.TryParse(Setting("GAME_PLATFORM", "WindowsPlayer"), out p) ? p : RuntimePlatform.WindowsPlayer;
			}
		}

		internal static string ScreenSetting { get { return Setting("GAME_SCREEN", "1024x768@96"); } }

		// Registries --------------------------------------------------------------------------

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static IEnumerable<string> SceneNames { get { return scenes.Keys; } }

		/// <summary>Registers an asset under a Resources path, built once on first load.</summary>
		public static void RegisterResource(string path, Func<Object> build) { resourceBuilders[path] = build; }

		public static void RegisterPrefab(string path, Func<GameObject> build) { resourceBuilders[path] = () => build(); }

		internal static Object LoadRegistered(string path)
		{
			Object built;
			if (builtResources.TryGetValue(path, out built) && built) return built;
			Func<Object> builder;
			if (!resourceBuilders.TryGetValue(path, out builder)) return null;
			bool was = BuildingAsset;
			BuildingAsset = true;
			try { built = builder(); }
			finally { BuildingAsset = was; }
			if (built != null && string.IsNullOrEmpty(built.name))
				built.name = path.Substring(path.LastIndexOf('/') + 1);
			builtResources[path] = built;
			return built;
		}

		// Objects -----------------------------------------------------------------------------

		internal static void Register(GameObject go)
		{
			if (!go.isAsset) sceneObjects.Add(go);
		}

		internal static void Unregister(GameObject go) { sceneObjects.Remove(go); }

		internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.ToArray(); }

		public static GameObject[] RootObjects()
		{
			return sceneObjects.FindAll(go => go.transform.parent == null).ToArray();
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		/// <summary>Defers Awake and OnEnable of added components until the matching EndDefer,
		/// as Unity wires a whole scene or prefab copy before any script wakes.</summary>
		public static void BeginDefer() { deferDepth++; }

		public static void EndDefer()
		{
			if (--deferDepth > 0) return;
			List<Component> list = new List<Component>(pendingAwake);
			pendingAwake.Clear();
			foreach (Component c in list) Activate(c);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.isAsset) return;
			behaviours.Add(mb);
			if (deferDepth > 0) pendingAwake.Add(c);
			else Activate(c);
		}

		static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			Wake(mb);
			if (mb.enabledValue && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, false);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake", null, false);
		}

		internal static void ActivationChanged(List<GameObject> affected, bool value)
		{
			foreach (GameObject go in affected)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || go.isAsset) continue;
					if (deferDepth > 0) { if (value && !pendingAwake.Contains(mb)) pendingAwake.Add(mb); continue; }
					if (value) Activate(mb);
					else
					{
						if (mb.awoken && mb.enabledValue) Call(mb, "OnDisable", null, false);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void HierarchyActivationChanged(GameObject go, bool value)
		{
			List<GameObject> list = new List<GameObject>();
			Collect(go, list);
			ActivationChanged(list, value);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			if (!go.activeSelfValue) return;
			list.Add(go);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, list);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
			if (deferDepth > 0) return;
			if (value) { Wake(mb); Call(mb, "OnEnable", null, false); }
			else if (mb.awoken) Call(mb, "OnDisable", null, false);
		}

		internal static void ComponentDestroyed(Component c, bool wasActive)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			if (mb.awoken)
			{
				if (wasActive && mb.enabledValue) Call(mb, "OnDisable", null, false);
				Call(mb, "OnDestroy", null, false);
			}
			mb.StopAllCoroutines();
			behaviours.Remove(mb);
			pendingAwake.Remove(mb);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		// Messages ----------------------------------------------------------------------------

		/// <summary>Calls a message method on one behaviour; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo m = Messages.Find(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				int n = m.GetParameters().Length;
				object result = m.Invoke(mb, n == 0 ? null : new[] { arg });
				// Any message that returns an IEnumerator starts a coroutine here, Update
				// included; Unity rejects Update as a coroutine and accepts this for Start and
				// event messages such as collisions.
				if (result is IEnumerator && !mb.destroyed) mb.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e) { ReportException(e.InnerException); }
			catch (ArgumentException e) { ReportException(e); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && Call(mb, name, arg, true)) any = true;
			}
			return any;
		}

		/// <summary>Sends a message to every live behaviour in the scene that has it.</summary>
		public static void SendToAll(string name, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, name, arg, true);
		}

		internal static void ReportException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// Coroutines --------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			CoroutineState state = new CoroutineState(owner, routine, methodName);
			owner.coroutines.Add(state);
			state.lastFrame = Time.frameCount;
			state.Step();
			return state.handle;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed) continue;
				foreach (CoroutineState c in mb.coroutines.ToArray())
				{
					if (c.finished || c.IsWaiting(endOfFrame)) continue;
					if (!endOfFrame && c.lastFrame == Time.frameCount) continue;
					c.lastFrame = Time.frameCount;
					c.Step();
				}
			}
		}

		// Scenes and frames -------------------------------------------------------------------

		public static string LoadedScene { get; private set; }

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>Unloads the current scene (all but DontDestroyOnLoad objects) and builds another.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in RootObjects())
				if (!go.keepOnLoad) go.DestroyNow();
			pendingDestroys.Clear();
			LoadedScene = name;
			Time.levelLoadTime = Time.time;
			BeginDefer();
			try { build(); }
			finally { EndDefer(); }
			SendToAll("OnLevelWasLoaded", Application.loadedLevel);
		}

		/// <summary>Runs one frame of the game.</summary>
		public static void Step()
		{
			if (!HostConsole.PaceToRealTime) WWW.WaitForRequests(10000);
			Time.Advance();
			if (BeforeFrame != null) BeforeFrame();
			Input.BeginFrame();

			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started || mb.destroyed || !mb.awoken || !mb.enabledValue || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Call(mb, "Start", null, false);
			}
			// No FixedUpdate pass runs here; Unity calls FixedUpdate on its fixed physics
			// timestep, before Update.
			CallAll("Update");
			RunCoroutines(false);
			CallAll("LateUpdate");
			Animation.TickAll();
			// Trigger and mouse messages go out after LateUpdate here; Unity sends trigger
			// messages from its physics step and OnMouse messages from input handling, both before
			// Update.
			Physics.ProcessTriggers();
			Physics.ProcessMouse();
			if (AfterLateUpdate != null) AfterLateUpdate();
			CallAll("OnPostRender", b => b.GetComponent<Camera>() != null);
			GUI.RunFrame(() => CallAll("OnGUI"));
			RunCoroutines(true);

			for (int i = 0; i < pendingDestroys.Count; i++)
			{
				if (pendingDestroys[i].Value > Time.time) continue;
				Object o = pendingDestroys[i].Key;
				pendingDestroys.RemoveAt(i--);
				if (o) o.DestroyNow();
			}
			Input.EndFrame();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		/// <summary>Runs frames for the given game-independent time (frames of 1/60 s).</summary>
		public static void RunFor(float seconds)
		{
			Step(Math.Max(1, (int)Math.Round(seconds / FrameTime)));
		}

		static void CallAll(string message, Func<MonoBehaviour, bool> filter = null)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.enabledValue || !mb.awoken || !mb.gameObject.activeInHierarchy) continue;
				if (message != "OnGUI" && !mb.started && message != "OnPostRender") continue;
				if (filter != null && !filter(mb)) continue;
				Call(mb, message, null, false);
			}
		}

		/// <summary>Destroys every object and clears the host's state, for a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in RootObjects()) go.DestroyNow();
			sceneObjects.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			pendingAwake.Clear();
			builtResources.Clear();
			Exceptions.Clear();
			deferDepth = 0;
			pendingScene = null;
			LoadedScene = null;
			Time.ResetClock();
			Input.ResetState();
			GUI.ResetState();
			PlayerPrefs.Reload();
		}

		/// <summary>Ends the run as Application.Quit does: OnApplicationQuit, then PlayerPrefs are written.</summary>
		public static void Quit()
		{
			// Only OnApplicationQuit is sent here; on quit Unity also destroys the scene, so live
			// behaviours get OnDisable and OnDestroy as well.
			SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}

	// Finds Unity message methods (public or not) by name on a type and its bases, cached.
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.GetParameters().Length > 1 || m.IsGenericMethodDefinition) continue;
					if (found == null || m.GetParameters().Length < found.GetParameters().Length) found = m;
				}
			}
			cache[key] = found;
			return found;
		}
	}
}
