// The development scenes, touch input and the platform-specific paths.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DevToolsAndPlatformTests : GameTest
{
	/// <summary>
	/// Keeps only events whose type starts with the 12-character "touchTracker". It strips that
	/// prefix and appends the first argument when there is one, so an event with the suffix Clicked
	/// and argument 0 is stored as "Clicked 0".
	/// </summary>
	class Recorder : IGMEventListener
	{
		public readonly List<string> Seen = new List<string>();
		public void EventFired(GMEvent e)
		{
			if (e.EventType.StartsWith("touchTracker")) Seen.Add(e.EventType.Substring(12) + (e.EventArgs != null ? " " + e.EventArgs[0] : ""));
		}
	}

	/// <summary>
	/// Redirects standard output while run executes and restores the previous writer in finally,
	/// even if run throws. It returns everything written, for scripts that report by printing.
	/// </summary>
	static string Captured(Action run)
	{
		TextWriter was = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try { run(); }
		finally { System.Console.SetOut(was); }
		return log.ToString();
	}

	/// <summary>
	/// The base constructor runs first, so GAME_DATA already points at this test's fresh folder
	/// when the level folder is read again.
	/// </summary>
	public DevToolsAndPlatformTests() { ReadLevelFolderAgain(); }

	// The level folder is read once, at the first look: each test, and each new start, reads it anew.
	static void ReadLevelFolderAgain()
	{
		// Clearing the private static instance makes the next LocalResourceManager access build a
		// new one, which reads the current data folder.
		typeof(LocalResourceManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// The base constructor clears GAME_PLATFORM for each test, so a test without this call runs
	/// with no platform set.
	/// </summary>
	static void Platform(string name) { Environment.SetEnvironmentVariable("GAME_PLATFORM", name); }

	static TiledLevel EditedLevel()
	{
		LevelEditor editor = GameManager.Instance.ActiveLevelEditor;
		// The editor can build its level over several frames. This waits up to the default 10 game
		// seconds for a level with a positive width.
		Assert.True(StepUntil(() => editor.TiledLevel != null && editor.TiledLevel.LevelWidth > 0));
		return editor.TiledLevel;
	}

	[Fact]
	public void DevLevelMenuOpensTheEditorOnANewLevelAndOnALocalOne()
	{
		Load("DevLevelMenu");
		Engine.Step();
		Console("field 0 Vault");
		Console("field 1 12");
		Console("field 2 20");
		Console("click Create Level");
		Assert.Equal("DevLevelMenu", Engine.LoadedScene);
		Console("click Villain's Lair");
		Console("click Create Level");
		Assert.Equal("LevelEditor", Engine.LoadedScene);
		TiledLevel level = EditedLevel();
		Assert.Equal("Vault", level.title);
		Assert.Equal(12, level.LevelWidth);
		Assert.Equal(20, level.LevelDepth);
		Assert.Equal("tilesets/villainsLair", level.tilesetLocation);
		Console("click System");
		Console("click Save Local");
		// Save Local writes levels/<title>.level under the data folder.
		Assert.True(File.Exists(System.IO.Path.Combine(DataFolder, "levels", "Vault.level")));

		// Without this reset, the menu would use the level list read before Vault.level existed.
		ReadLevelFolderAgain();
		Load("DevLevelMenu");
		Engine.Step();
		// Edit Level with no level chosen stays in the menu.
		Console("click Edit Local");
		Console("click Edit Level");
		Assert.Equal("DevLevelMenu", Engine.LoadedScene);
		Console("click Vault");
		Console("click Edit Level");
		Assert.Equal("LevelEditor", Engine.LoadedScene);
		Assert.True(StepUntil(() => EditedLevel().title == "Vault"));
		Assert.Equal(20, EditedLevel().LevelDepth);
	}

	static LevelPlayer Player { get { return GameManager.Instance.ActiveLevelPlayer; } }

	static void Play(string level)
	{
		// The level path travels to the player scene through this PlayerPrefs key. The helper
		// waits until the level has reached the Playing state.
		PlayerPrefs.SetString("selected_level_data_path", level);
		Load("LevelPlayer_Promo");
		Assert.True(StepUntil(() => Player != null && Player.CurrentLevelState == LevelState.Playing));
	}

	static int Count(Type t) { return UnityEngine.Object.FindObjectsOfType(t).Length; }

	[Fact]
	public void LevelPictureInTheEditorClearsTheLevelAndLooksStraightDown()
	{
		Play("Levels/Pack0/nightwatch");
		// With no platform set, no thumbnail generator is present. Under WindowsEditor, the Return
		// key below triggers the picture.
		Assert.Equal(0, Count(typeof(DevLevelThumbGenerator)));

		Platform("WindowsEditor");
		Play("Levels/Pack0/nightwatch");
		Assert.NotEqual(0, Count(typeof(Guard)));
		Console("key Return");
		Assert.Equal(0, Count(typeof(Guard)) + Count(typeof(PlayerCharacter)) + Count(typeof(DirectionArrow)) + Count(typeof(UIRoot)));
		TiledLevel level = Player.TiledLevel;
		Transform cam = Camera.main.transform;
		// The camera sits 7 units up over the level's middle. For example, a width of 16 gives x =
		// 16 / 2 - 0.5 = 7.5, the centre of tiles 0 to 15.
		Assert.Equal(new Vector3(level.LevelWidth / 2f - 0.5f, 7f, level.LevelDepth / 2f - 0.5f), cam.position);
		Assert.Equal(new Vector3(90f, 0f, 0f), cam.eulerAngles);
		Assert.True(Camera.main.orthographic);
		Assert.True(File.Exists(System.IO.Path.Combine(DataFolder, "screenie.png")));
	}

	static void Touch(int finger, Vector3 at, string phase)
	{
		// Invariant culture keeps the decimal point a '.' so the console parses the coordinates
		// whatever the machine's locale.
		Console(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch {0} {1} {2} {3}", finger, at.x, at.y, phase));
	}

	[Fact]
	public void TouchDragOnTheJoystickMovesTheThiefAndAPinchZoomsTheEditor()
	{
		Platform("IPhonePlayer");
		Play("Levels/Pack0/level0");
		NGUIJoystick stick = (NGUIJoystick)UnityEngine.Object.FindObjectOfType(typeof(NGUIJoystick));
		// The joystick's position is converted to screen pixels through the UI camera, so the
		// touch lands on the stick itself.
		Vector3 at = UICamera.eventHandler.camera.WorldToScreenPoint(stick.transform.position);
		Vector3 from = Player.ActivePlayerCharacter.transform.position;
		Touch(0, at, "began");
		Touch(0, at + new Vector3(100f, 0f, 0f), "moved");
		Console("wait 1");
		Vector3 moved = Player.ActivePlayerCharacter.transform.position - from;
		// After one second of a 100-pixel drag to the right, the thief has moved about 2 units
		// along x and none along z.
		Assert.InRange(moved.x, 1.9f, 2.1f);
		Assert.InRange(moved.z, -0.05f, 0.05f);
		Touch(0, at + new Vector3(100f, 0f, 0f), "ended");
		Console("wait 1");
		// Lifting the finger lets the axes return to near zero.
		Assert.True(stick.Axes.magnitude < 0.01f);

		PlayerPrefs.SetString("editorstartuptype", "createnew");
		PlayerPrefs.SetString("createlevel_tileset", "tilesets/villainsLair");
		Load("LevelEditor");
		Engine.Step(10);
		float height = Camera.main.transform.position.y;
		// Fingers 0 and 1 start 200 pixels apart. After 0 moves to 380 and 1 to 660 they are 280
		// apart, and this spread lowers the camera by 2 to 4 units.
		Console("touch 0 400 384 began");
		Console("touch 1 600 384 began");
		Console("touch 0 380 384 moved");
		Console("touch 1 620 384 moved");
		Console("touch 1 660 384 moved");
		Engine.Step(2);
		Assert.InRange(Camera.main.transform.position.y, height - 4f, height - 2f);

		// After finger 0 lifts, finger 1 taps a tile, then drags the view.
		Console("touch 0 380 384 ended");
		Console("touch 1 660 384 ended");
		// a is the screen point of tile (3, 4) and b that of tile (5, 3).
		Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(3f, 0f, 4f)), b = Camera.main.WorldToScreenPoint(new Vector3(5f, 0f, 3f));
		Touch(0, a, "began");
		Touch(1, b, "began");
		Touch(0, a, "ended");
		Touch(1, b, "ended");
		// After both fingers lift, the label shows 5, 3, the tile under finger 1.
		Assert.Contains(GUI.Controls, c => c.Kind == "Label" && c.Text == "5, 3");
		Touch(0, a, "began");
		Touch(1, b, "began");
		Touch(0, a, "ended");
		Vector3 before = Camera.main.transform.position;
		// Finger 1 moves 40, 80 and then 120 pixels right of b. The camera moves the other way,
		// left by more than 0.3 units.
		for (int i = 1; i <= 3; i++) Touch(1, b + new Vector3(40f * i, 0f, 0f), "moved");
		Assert.True(Camera.main.transform.position.x < before.x - 0.3f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void JoystickAxesFollowATouchThatBeganOnItWithinItsReach()
	{
		Platform("Android");
		Play("Levels/Pack0/level0");
		NGUIJoystick stick = (NGUIJoystick)UnityEngine.Object.FindObjectOfType(typeof(NGUIJoystick));
		Vector3 at = UICamera.eventHandler.camera.WorldToScreenPoint(stick.transform.position);
		Touch(1, new Vector3(512f, 384f, 0f), "began");
		Touch(1, new Vector3(600f, 384f, 0f), "moved");
		// A touch that began away from the joystick leaves its axes at zero, even while that touch
		// moves.
		Assert.Equal(Vector2.zero, stick.Axes);
		Touch(0, at, "began");
		Touch(0, at + new Vector3(15f, -20f, 0f), "moved");
		// The values match the offset divided by 50 pixels: 15 / 50 = 0.3 and -20 / 50 = -0.4.
		Assert.Equal(0.3f, stick.Axes.x, 2);
		Assert.Equal(-0.4f, stick.Axes.y, 2);
		Touch(0, at + new Vector3(-90f, 120f, 0f), "moved");
		// The offset (-90, 120) is 150 pixels long, past the reach. Its direction is kept at
		// length one, giving (-0.6, 0.8).
		Assert.Equal(-0.6f, stick.Axes.x, 2);
		Assert.Equal(0.8f, stick.Axes.y, 2);
		// After ResumeLevel and 60 frames, the axes have settled back near zero.
		GameManager.Instance.FireEventWithName("ResumeLevel");
		Engine.Step(60);
		Assert.True(stick.Axes.magnitude < 0.01f);
	}

	[Fact]
	public void PrototypesCheckMathsLayAndWalkAPathAndSwapTheHoveredMaterial()
	{
		// Loading DevPrototypes runs its maths self-checks, which print their verdict to standard
		// output.
		string log = Captured(() => { Load("DevPrototypes"); Engine.Step(); });
		Assert.Contains("=== ALL TESTS PASSED! ===", log);
		Assert.Empty(Engine.Exceptions);

		// A drag from the screen centre lays a path ending near world (3, 1.5). The PathFollower
		// walks it, within 3 game seconds, to that last node.
		Console("drag 512 384 712 484");
		Path path = (Path)UnityEngine.Object.FindObjectOfType(typeof(Path));
		Vector3 end = path.LastNode.transform.position;
		Assert.InRange(end.x, 2.9f, 3.1f);
		Assert.InRange(end.z, 1.4f, 1.6f);
		Assert.True(StepUntil(() => path.CurrentNode == null, 3f));
		Assert.True((GameObject.Find("PathFollower").transform.position - end).magnitude < 0.01f);

		Renderer item = GameObject.Find("MenuItem").renderer;
		// Tapping over the menu item swaps in its hover material, and tapping elsewhere restores
		// the normal one.
		Console("tap 778 384");
		Assert.StartsWith("MenuItemHover", item.material.name);
		Console("tap 100 100");
		Assert.StartsWith("MenuItemNormal", item.material.name);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TouchTrackerTellsClickFromDragFromPinch()
	{
		Platform("IPhonePlayer");
		Load("DevPrototypes");
		Recorder events = new Recorder();
		GameManager.Instance.RegisterIGMEventListener(events);
		Console("touch 0 300 300 began");
		// A finger that moves 3 pixels before lifting is reported as a click.
		Console("touch 0 303 300 ended");
		Assert.Equal(new[] { "Clicked 0" }, events.Seen);

		events.Seen.Clear();
		Console("touch 0 300 300 began");
		// A 30-pixel move is a drag. Its end is reported when the finger lifts.
		Console("touch 0 330 300 moved");
		Console("touch 0 330 300 ended");
		Assert.Equal(new[] { "DragStarted 0", "DragEnded 0" }, events.Seen);

		events.Seen.Clear();
		Console("touch 0 400 384 began");
		Console("touch 1 600 384 began");
		// Finger 0 moving starts a drag. When finger 1 then moves, that drag ends and a pinch
		// starts.
		Console("touch 0 350 384 moved");
		string log = Captured(() => Console("touch 1 650 384 moved"));
		Assert.Equal(new[] { "DragStarted 0", "DragEnded 0", "PinchStarted" }, events.Seen);
		log += Captured(() => Console("touch 1 700 384 moved"));
		// Worked example: the centre is ((350 + 700) / 2, 384) = (525, 384), and the distance is
		// 700 - 350 = 350.
		Assert.Contains("Pinching! (525.0, 384.0), 350", log);
		Console("touch 0 350 384 ended");
		Console("touch 1 700 384 ended");
		// Lifting finger 0 ends the pinch. Finger 1's later lift is reported as DragEnded 1, with
		// no DragStarted 1 before it.
		Assert.Equal(new[] { "DragStarted 0", "DragEnded 0", "PinchStarted", "PinchEnded", "DragEnded 1" }, events.Seen);

		// Fingers 1 and 2 pinch after finger 0 has lifted; a cancelled finger ends the pinch.
		events.Seen.Clear();
		Console("touch 0 300 300 began");
		Console("touch 1 400 384 began");
		// Finger 0 lifting unmoved gives Clicked 0. Finger 1 then moves alone and starts its own
		// drag, which ends when finger 2 moves and the pinch starts.
		Console("touch 0 300 300 ended");
		Console("touch 2 600 384 began");
		Console("touch 1 350 384 moved");
		Console("touch 2 650 384 moved");
		log = Captured(() => Console("touch 2 700 384 moved"));
		Assert.Contains("Pinching! (525.0, 384.0), 350", log);
		// Cancelling one of the two pinching fingers ends the pinch, just as lifting it does.
		Console("touch 2 700 384 canceled");
		Assert.Equal(new[] { "Clicked 0", "DragStarted 1", "DragEnded 1", "PinchStarted", "PinchEnded" }, events.Seen);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ScreenScriptsAdaptToASmallScreenAndTheMoversMoveAsWritten()
	{
		Application.targetFrameRate = -1;
		// Makes the scene start on a 480 by 320 screen.
		Environment.SetEnvironmentVariable("GAME_SCREEN", "480x320@163");
		Load("DevPrototypes");
		Engine.Step();
		Camera cam = Camera.main;
		Assert.Equal(45f, cam.fieldOfView, 3);
		Assert.Null(cam.GetComponent<SmallScreenZoom>());
		Assert.Equal(2f / 576f, GameObject.Find("UI Root (2D)").transform.localScale.y, 6);
		Assert.Equal(new Vector3(876f, 588f, 0.75f), GameObject.Find("Sprite (Background)").transform.localScale);
		Assert.Equal(new Vector3(480f, 320f, 1f), GameObject.Find("MMScaler").transform.localScale);
		Assert.Equal(1f / 320f, GameObject.Find("Inverter").transform.localScale.y, 6);
		// The FramerateController object is gone once it has set the rate.
		Assert.Null(GameObject.Find("FramerateController"));
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal("59", GameObject.Find("Label (FPS)").GetComponent<UILabel>().text);

		Engine.Step(59);
		GameObject[] pieces = ((MapAnimator)UnityEngine.Object.FindObjectOfType(typeof(MapAnimator))).mapPieces;
		Assert.Equal(0.9f, pieces[1].transform.position.x, 3);
		ParticleEmitter sparks = GameObject.Find("Sparks").particleEmitter;
		float nearest = float.MaxValue;
		// Finds the distance from the origin of the nearest spark.
		foreach (Particle p in sparks.particles) nearest = Mathf.Min(nearest, p.position.magnitude);
		Assert.InRange(nearest, 2.6f, 2.8f);
		// That makes 630 frames in all, by which point piece 0 stands at x 1.95.
		Engine.Step(570);
		Assert.Equal(1.95f, pieces[0].transform.position.x, 2);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The deferral lets setFlags change the component's fields before the component first runs. A
	/// destroyed GameObject converts to false, so the return value tells whether the filter removed
	/// it.
	/// </summary>
	static bool Survives<T>(string platform, Action<T> setFlags) where T : MonoBehaviour
	{
		Platform(platform);
		GameObject go = new GameObject("Filtered");
		Engine.BeginDefer();
		setFlags(go.AddComponent<T>());
		Engine.EndDefer();
		Engine.Step();
		return go;
	}

	[Fact]
	public void PlatformFiltersRemoveTheirObjectsOnPlatformsNotAllowed()
	{
		// With the default flags, both filters keep their object on each of these platforms.
		foreach (string p in new[] { "WindowsPlayer", "OSXEditor", "IPhonePlayer", "Android", "WindowsWebPlayer" })
		{
			Assert.True(Survives<PlatformRestriction>(p, r => { }));
			Assert.True(Survives<PlatformSpecific>(p, s => { }));
		}
		Assert.False(Survives<PlatformRestriction>("IPhonePlayer", r => r.iPhone = false));
		Assert.True(Survives<PlatformRestriction>("Android", r => r.iPhone = false));
		Assert.False(Survives<PlatformRestriction>("Android", r => r.android = false));
		Assert.False(Survives<PlatformRestriction>("WindowsPlayer", r => r.desktop = false));
		Assert.False(Survives<PlatformRestriction>("OSXPlayer", r => r.desktop = false));
		Assert.True(Survives<PlatformRestriction>("WindowsEditor", r => r.desktop = false));
		Assert.False(Survives<PlatformRestriction>("OSXWebPlayer", r => r.web = false));

		Assert.False(Survives<PlatformSpecific>("IPhonePlayer", s => s.iPhone = false));
		Assert.False(Survives<PlatformSpecific>("Android", s => s.android = false));
		Assert.False(Survives<PlatformSpecific>("WindowsWebPlayer", s => s.webplayer = false));
		Assert.False(Survives<PlatformSpecific>("WindowsEditor", s => s.standalone_win = false));
		// Clearing the Windows flag leaves an OSX player object in place.
		Assert.True(Survives<PlatformSpecific>("OSXPlayer", s => s.standalone_win = false));
		Assert.False(Survives<PlatformSpecific>("OSXEditor", s => s.standalone_mac = false));
	}
}
