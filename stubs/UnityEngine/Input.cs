// Part of the Unity engine stand-in: keyboard, mouse and touch state, set by the host's console
// (or by tests) and read by the scripts; axes Horizontal/Vertical come from arrow and WASD keys.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> queuedDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> queuedUp = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		static float scroll, queuedScroll;
		static Vector3 lastMouse;

		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;
		public static bool simulateMouseWithTouches = true;

		/// <summary>Touches set by the host for this frame (explicit touch input).</summary>
		public static readonly List<Touch> HostTouches = new List<Touch>();

		/// <summary>Presses a key (or mouse button, KeyCode.Mouse0..2) from the next frame on.</summary>
		public static void Press(KeyCode key) { queuedDown.Add(key); }

		/// <summary>Releases a held key from the next frame on.</summary>
		public static void Release(KeyCode key) { queuedUp.Add(key); }

		public static void Scroll(float amount) { queuedScroll += amount; }

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in queuedDown) { if (!held.Contains(k)) down.Add(k); held.Add(k); }
			foreach (KeyCode k in queuedUp) { if (held.Remove(k)) up.Add(k); }
			queuedDown.Clear();
			queuedUp.Clear();
			scroll = queuedScroll;
			queuedScroll = 0f;
			touchList.Clear();
			touchList.AddRange(HostTouches);
			bool touchPlatform = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
			if (touchPlatform && HostTouches.Count == 0 && (held.Contains(KeyCode.Mouse0) || up.Contains(KeyCode.Mouse0)))
			{
				Touch t = new Touch();
				t.fingerId = 0;
				t.position = mousePosition;
				t.deltaPosition = mousePosition - lastMouse;
				t.deltaTime = Time.deltaTime;
				t.tapCount = 1;
				t.phase = down.Contains(KeyCode.Mouse0) ? TouchPhase.Began : up.Contains(KeyCode.Mouse0) ? TouchPhase.Ended
					: t.deltaPosition.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
				touchList.Add(t);
			}
			mouseDelta = mousePosition - lastMouse;
			lastMouse = mousePosition;
		}

		static Vector3 mouseDelta;

		internal static void EndFrame() { }

		internal static void ResetState()
		{
			held.Clear(); down.Clear(); up.Clear(); queuedDown.Clear(); queuedUp.Clear();
			touchList.Clear(); HostTouches.Clear();
			scroll = queuedScroll = 0f;
			mousePosition = lastMouse = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": case "enter": return KeyCode.Return;
			}
			KeyCode k;
			// A name that is neither listed above nor a KeyCode gives KeyCode.None and so reads as
			// not pressed, where Unity throws an ArgumentException.
			return System.Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}

		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

		static KeyCode[] ButtonKeys(string name)
		{
			switch (name)
			{
				case "Fire1": return new[] { KeyCode.Space, KeyCode.LeftControl };
				case "Fire2": return new[] { KeyCode.LeftAlt };
				case "Jump": return new[] { KeyCode.Space };
				case "Start": case "Cancel": return new[] { KeyCode.Escape };
				case "Submit": return new[] { KeyCode.Return };
			}
			// An unknown button name gets no keys, so GetButton, GetButtonDown and GetButtonUp
			// give false; Unity throws an ArgumentException for a button not set up in its Input
			// Manager.
			return new KeyCode[0];
		}

		public static bool GetButton(string name) { foreach (KeyCode k in ButtonKeys(name)) if (GetKey(k)) return true; return false; }
		public static bool GetButtonDown(string name) { foreach (KeyCode k in ButtonKeys(name)) if (GetKeyDown(k)) return true; return false; }
		public static bool GetButtonUp(string name) { foreach (KeyCode k in ButtonKeys(name)) if (GetKeyUp(k)) return true; return false; }

		/// <summary>
		/// No smoothing: the value jumps straight to -1, 0 or 1, where Unity's GetAxis eases toward
		/// the raw value over several frames.
		/// </summary>
		public static float GetAxis(string name) { return GetAxisRaw(name); }

		public static float GetAxisRaw(string name)
		{
			switch (name)
			{
				case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
				case "Mouse ScrollWheel": return scroll;
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
			}
			// Any other axis name gives 0 here, where Unity throws an ArgumentException for an
			// axis it does not know.
			return 0f;
		}

		static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		/// <summary>
		/// Fixed values: the accelerometer always reads zero and the orientation is always
		/// LandscapeLeft, whatever the device reports.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
		Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ContextClick = 16
	}

	public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

	/// <summary>The IMGUI event that OnGUI handles; mousePosition is in GUI space (y down).</summary>
	public class Event
	{
		public EventType type;
		public Vector2 mousePosition;
		public Vector2 delta;
		public int button;
		public int clickCount = 1;
		public KeyCode keyCode;
		public char character;
		public EventModifiers modifiers;

		public Event() { }

		public Event(EventType type) { this.type = type; }

		public static Event current { get; set; }

		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove; } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }

		public EventType rawType { get { return type; } }

		public void Use() { type = EventType.Used; }
	}
}
