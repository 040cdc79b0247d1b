// Part of the Unity engine stand-in: the host's console, standing in for the screen, keyboard
// and mouse. It reads one command a line and runs frames between them, paced to real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static class HostConsole
	{
		/// <summary>Extra lines for the `screen` command (the UI library's widgets).</summary>
		public static readonly List<Func<IEnumerable<string>>> ScreenReporters = new List<Func<IEnumerable<string>>>();

		/// <summary>When false, frames run as fast as they can (tests), and each waits for the
		/// requests under way, as if the network answered at once.</summary>
		public static bool PaceToRealTime = true;

		public static TextWriter Output = System.Console.Out;

		/// <summary>Reads commands until the end of input or `quit`, then quits the game.</summary>
		public static void Run(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
				if (!Execute(line)) break;
			Engine.Quit();
		}

		static void Frames(int count)
		{
			Stopwatch clock = Stopwatch.StartNew();
			for (int i = 0; i < count; i++)
			{
				Engine.Step();
				if (!PaceToRealTime) continue;
				int ahead = (int)((i + 1) * 1000.0 / 60.0 - clock.ElapsedMilliseconds);
				if (ahead > 0) Thread.Sleep(ahead);
			}
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>Runs one console command. Returns false on `quit`.</summary>
		public static bool Execute(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
			string rest = line.Trim().Substring(parts[0].Length).Trim();
			try
			{
				switch (parts[0])
				{
					case "wait": Frames(Math.Max(1, (int)Math.Round(F(parts[1]) * 60f))); break;
					case "click": Click(rest); break;
					case "tap": Tap(new Vector2(F(parts[1]), F(parts[2]))); break;
					case "field":
						GUI.PendingFieldText[int.Parse(parts[1])] = rest.Substring(parts[1].Length).TrimStart();
						Frames(1);
						break;
					case "key":
						KeyCode key = ParseKey(parts[1]);
						Input.Press(key);
						GUI.PendingEvents.Add(new Event(EventType.KeyDown) { keyCode = key });
						Frames(1);
						Input.Release(key);
						GUI.PendingEvents.Add(new Event(EventType.KeyUp) { keyCode = key });
						Frames(1);
						break;
					case "hold":
						// Several keys at once: "hold RightArrow+Space 1".
						KeyCode[] held = Array.ConvertAll(parts[1].Split('+'), ParseKey);
						foreach (KeyCode k in held) Input.Press(k);
						Frames(Math.Max(1, (int)Math.Round(F(parts[2]) * 60f)));
						foreach (KeyCode k in held) Input.Release(k);
						Frames(1);
						break;
					case "drag": Drag(new Vector2(F(parts[1]), F(parts[2])), new Vector2(F(parts[3]), F(parts[4]))); break;
					case "touch": TouchAt(int.Parse(parts[1]), new Vector2(F(parts[2]), F(parts[3])), (TouchPhase)Enum.Parse(typeof(TouchPhase), parts[4], true)); break;
					case "scroll":
						Input.Scroll(F(parts[1]));
						GUI.PendingEvents.Add(new Event(EventType.ScrollWheel) { mousePosition = GuiPoint(Input.mousePosition), delta = new Vector2(0, -F(parts[1]) * 10f) });
						Frames(1);
						break;
					case "screen": Screen(); break;
					case "where": Where(rest); break;
					case "quit": return false;
					default: Output.WriteLine("unknown command: " + parts[0]); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Output.WriteLine("bad command: " + line.Trim());
			}
			return true;
		}

		static KeyCode ParseKey(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

		static Vector2 GuiPoint(Vector3 screen) { return new Vector2(screen.x, UnityEngine.Screen.height - screen.y); }

		static void Press(Vector2 point)
		{
			Input.mousePosition = point;
			Input.Press(KeyCode.Mouse0);
			GUI.PendingEvents.Add(new Event(EventType.MouseDown) { mousePosition = GuiPoint(point) });
			Frames(1);
		}

		static void Release(Vector2 point)
		{
			Input.mousePosition = point;
			Input.Release(KeyCode.Mouse0);
			GUI.PendingEvents.Add(new Event(EventType.MouseUp) { mousePosition = GuiPoint(point) });
			Frames(1);
		}

		/// <summary>Presses and releases the mouse at a point in Unity screen space (y up).</summary>
		public static void Tap(Vector2 point)
		{
			Press(point);
			Release(point);
		}

		/// <summary>Sets one finger's touch (screen point, y up) for a frame; a finger that began or
		/// moved then stays down, Stationary, until a touch with phase Ended or Canceled lifts it.</summary>
		public static void TouchAt(int finger, Vector2 point, TouchPhase phase)
		{
			List<Touch> touches = Input.HostTouches;
			int i = touches.FindIndex(t => t.fingerId == finger);
			Touch touch = i >= 0 ? touches[i] : new Touch { fingerId = finger, position = point, tapCount = 1 };
			touch.deltaPosition = point - touch.position;
			touch.position = point;
			touch.phase = phase;
			touch.deltaTime = Engine.FrameTime;
			if (i >= 0) touches[i] = touch;
			else { touches.Add(touch); touches.Sort((x, y) => x.fingerId.CompareTo(y.fingerId)); }
			Frames(1);
			for (int j = touches.Count - 1; j >= 0; j--)
			{
				Touch t = touches[j];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touches.RemoveAt(j); continue; }
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touches[j] = t;
			}
		}

		static void Drag(Vector2 from, Vector2 to)
		{
			Press(from);
			for (int i = 1; i <= 10; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, i / 10f);
				Input.mousePosition = p;
				GUI.PendingEvents.Add(new Event(EventType.MouseDrag) { mousePosition = GuiPoint(p) });
				Frames(1);
			}
			Release(to);
		}

		static void Click(string text)
		{
			GUIControl target = null;
			foreach (GUIControl c in GUI.Controls)
				if ((c.Kind == "Button" || c.Kind == "Toggle") && c.Text == text) target = c;
			if (target == null)
				foreach (GUIControl c in GUI.Controls)
					if ((c.Kind == "Button" || c.Kind == "Toggle") && string.Equals(c.Text.Trim(), text, StringComparison.OrdinalIgnoreCase)) target = c;
			if (target != null)
			{
				Rect r = target.ScreenRect;
				Tap(new Vector2(r.center.x, UnityEngine.Screen.height - r.center.y));
				return;
			}
			// "owner/name" clicks the object of that name below an object named owner.
			int slash = text.LastIndexOf('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != text && (slash <= 0 || go.name != text.Substring(slash + 1) || !HasAncestor(go.transform, text.Substring(0, slash)))) continue;
				if (!go.activeInHierarchy) continue;
				Collider hit = go.collider;
				if (hit != null && !hit.enabled) { Output.WriteLine("not enabled: " + text); return; }
				go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
				Frames(1);
				return;
			}
			Output.WriteLine("nothing to click: " + text);
		}

		static bool HasAncestor(Transform t, string name)
		{
			for (t = t.parent; t != null; t = t.parent)
				if (t.name == name) return true;
			return false;
		}

		static void Screen()
		{
			Output.WriteLine("scene: " + Engine.LoadedScene);
			foreach (GUIControl c in GUI.Controls) Output.WriteLine("gui " + c);
			foreach (Func<IEnumerable<string>> reporter in ScreenReporters)
				foreach (string s in reporter()) Output.WriteLine(s);
		}

		static void Where(string name)
		{
			bool found = false;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != name) continue;
				found = true;
				Camera cam = go.GetComponent<Camera>();
				Output.WriteLine(name + ": " + go.transform.position + " scale=" + go.transform.localScale.ToString("G4")
					+ (cam != null ? " fieldOfView=" + cam.fieldOfView.ToString(CultureInfo.InvariantCulture) : "") + " active=" + go.activeInHierarchy);
			}
			if (!found) Output.WriteLine(name + ": not found");
		}
	}
}
