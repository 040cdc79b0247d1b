// The level editor (scene "LevelEditor"), driven through the console as a user drives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class LevelEditorTests : GameTest
{
	/// <summary>
	/// Reading LocalResourceManager.Instance again after this builds a new manager for this test's
	/// data folder.
	/// </summary>
	public LevelEditorTests()
	{
		// The level folder is read from the data folder once; each test has a folder of its own.
		typeof(LocalResourceManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// These properties look up the editor on each access, so they follow a newly loaded scene.
	/// </summary>
	static LevelEditor Editor { get { return GameManager.Instance.ActiveLevelEditor; } }
	static TiledLevel Level { get { return Editor.TiledLevel; } }

	// The tiles are laid and every tile type has its thumbnail.
	static bool Ready()
	{
		// This stays null-safe during the frames before the editor and its level exist.
		Tileset t = Editor == null || Level == null ? null : Level.LevelTileset;
		// Requires eight tile types, eight thumbnails, and a type assigned to tile (0, 0).
		return t != null && t.TileCount == 8 && t.GetThumbnailCount() == 8 && Level.GetTile(0, 0).tileType != "";
	}

	// Opens the editor on a new level, with the settings the menus set.
	static void OpenNew(int size = 32)
	{
		// The editor reads these PlayerPrefs keys when it starts. The size sets both the width and
		// the depth.
		PlayerPrefs.SetString("editorstartuptype", "createnew");
		PlayerPrefs.SetString("createlevel_name", "Vault");
		PlayerPrefs.SetInt("createlevel_size", size);
		PlayerPrefs.SetString("createlevel_tileset", "tilesets/villainsLair");
		Load("LevelEditor");
		Assert.True(StepUntil(Ready));
	}

	static void OpenExisting(string type, int id)
	{
		// Refreshes the level list so files saved earlier in the test can be chosen by id.
		LocalResourceManager.Instance.PopulateLevelList();
		PlayerPrefs.SetString("editorstartuptype", "loadexisting");
		PlayerPrefs.SetString("loadexisting_leveltype", type);
		PlayerPrefs.SetInt("loadexisting_levelid", id);
		Load("LevelEditor");
		// Besides Ready, this waits until the level has a hash.
		Assert.True(StepUntil(() => Ready() && Level.LevelHash != null));
	}

	static void TapScreen(float x, float y) { Console(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", x, y)); }

	// Taps the middle of a tile on the screen.
	static void Tap(int x, int y)
	{
		// Tile (x, y) is centred at world (x, 0, y). Screen points have y up, which is how the tap
		// command takes them.
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, y));
		TapScreen(p.x, p.y);
	}

	// Taps the middle of a control drawn last frame (GUI space has y down).
	static void TapControl(GUIControl c) { TapScreen(c.ScreenRect.center.x, Screen.height - c.ScreenRect.center.y); }

	/// <summary>
	/// FindLast picks the last control drawn with that text when several share it.
	/// </summary>
	static GUIControl Control(string text) { return GUI.Controls.FindLast(c => c.Text == text); }

	static List<string> Selected()
	{
		List<string> list = new List<string>();
		// Reads each selection marker's world x and z, so tile (3, 4) is listed as "3,4".
		foreach (Transform t in GameObject.Find("SelectionTiles").transform) list.Add(t.position.x + "," + t.position.z);
		return list;
	}

	static Tile T(int x, int y) { return Level.GetTile(x, y); }

	static void Clicks(params string[] texts) { foreach (string s in texts) Console("click " + s); }

	// A guard patrolling (2,2)-(5,2), a camera watching (2,4)-(6,4), a motion sensor from (7,7) to
	// (7,3) and a pressure plate on (8,8), all through the Security panels.
	static void AddSecurity()
	{
		Tap(2, 2);
		Clicks("Security", "Add Guard", "Add New Waypoint");
		// Each Add New Waypoint uses the tile tapped just before it, so the guard's second
		// waypoint is (5, 2).
		Tap(5, 2);
		Clicks("Add New Waypoint");
		Tap(2, 4);
		Clicks("Deselect Guard", "Add Security Camera", "Add New Waypoint");
		Tap(6, 4);
		Clicks("Add New Waypoint");
		Tap(7, 7);
		Clicks("Deselect Security Camera", "Add Motion Sensor");
		Tap(7, 3);
		Clicks("Set End Point", "CW ->");
		Tap(8, 8);
		Clicks("Deselect Motion Sensor", "Add Pressure Sensor");
		Console("field 0 2.5");
	}

	[Fact]
	public void OpensANewLevelOrTheVillainsLairAndShowsAThumbnailPerTileType()
	{
		OpenNew(12);
		Assert.Equal("Vault", Level.title);
		Assert.Equal(12, Level.LevelWidth);
		Assert.Equal(12, Level.LevelDepth);
		// A new level is filled with floor; (11, 11) is the far corner of a 12 by 12 level.
		Assert.Equal("floor", T(11, 11).tileType);
		for (int i = 0; i < 8; i++) Assert.Equal(128, Level.LevelTileset.GetThumbnail(i).width);
		// Of the eight types, the scroller draws five thumbnails at a time.
		Assert.Equal(5, GUI.Controls.FindAll(c => c.Kind == "Texture").Count);
		// The helper object that renders thumbnails is gone once they are made.
		Assert.Null(GameObject.Find("ThumbnailGenerator_Tile"));

		// With no startup type, under WindowsEditor, the editor opens a 32 by 32 level on the
		// villainsLair tileset.
		PlayerPrefs.DeleteKey("editorstartuptype");
		Environment.SetEnvironmentVariable("GAME_PLATFORM", "WindowsEditor");
		Load("LevelEditor");
		Assert.True(StepUntil(Ready));
		Assert.Equal(32, Level.LevelWidth);
		Assert.Equal("tilesets/villainsLair", Level.tilesetLocation);

		Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
		Load("LevelEditor");
		// Under IPhonePlayer, the editor leaves for MainMenu within one game second.
		Assert.True(StepUntil(() => Engine.LoadedScene == "MainMenu", 1f));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TilesAreSelectedPickedSetTurnedAndTheCameraMoves()
	{
		OpenNew();
		Tap(3, 4);
		Assert.Equal(new[] { "3,4" }, Selected());
		Assert.NotNull(Control("3, 4"));

		// The scroller: the thumbnail right of the middle picks the next type; Apply sets it.
		List<GUIControl> thumbs = GUI.Controls.FindAll(c => c.Kind == "Texture");
		TapControl(thumbs[1]);
		Console("click Apply");
		// Worked example: from floor, one step right gives door_single, RightBracket steps to
		// door_double, and Alpha5 sets wall_straight directly.
		Assert.Equal("door_single", T(3, 4).tileType);
		Console("key RightBracket");
		Console("click Apply");
		Assert.Equal("door_double", T(3, 4).tileType);
		Console("key Alpha5");
		Assert.Equal("wall_straight", T(3, 4).tileType);
		Assert.Equal("3, 4", Control("3, 4").Text);

		Console("click CW ->");
		// One clockwise turn from North gives West, with the tile turned to 90 degrees. Two
		// anticlockwise turns from West pass North and reach East.
		Assert.Equal(TileOrientation.West, T(3, 4).tileOrientation);
		Assert.Equal(90f, T(3, 4).transform.eulerAngles.y, 3);
		Clicks("<- ACW", "<- ACW");
		Assert.Equal(TileOrientation.East, T(3, 4).tileOrientation);

		Clicks("Multi-selection");
		Tap(4, 4);
		Assert.Equal(2, Selected().Count);
		Clicks("Wall Selected Tiles", "Clear Selection");
		// Added to (3, 4) through multi-selection, (4, 4) has one walled neighbour, so it becomes
		// a wall end.
		Assert.Equal("wall_end", T(4, 4).tileType);
		Assert.Empty(Selected());

		Clicks("Show grid");
		// The Show grid click hides the renderer of the touch selection plane.
		Assert.False(GameObject.Find("TouchSelectionPlane").renderer.enabled);
		Clicks("2D");
		Assert.True(Camera.main.orthographic);
		Tap(6, 2);
		Assert.Equal(new[] { "6,2" }, Selected());
		Clicks("3D");
		Assert.False(Camera.main.orthographic);

		// While the tileset loads anew, the old thumbnails take no tap.
		Level.LevelTileset.LoadTileset(Level.tilesetLocation);
		TapControl(thumbs[1]);

		Vector3 before = Camera.main.transform.position;
		// Dragging 100 pixels left moves the camera more than 0.5 units right, and scroll 1 lowers
		// it by more than a unit.
		Console("drag 600 300 500 300");
		Assert.True(Camera.main.transform.position.x > before.x + 0.5f);
		Console("scroll 1");
		Assert.True(Camera.main.transform.position.y < before.y - 1f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TreasuresAndZonesAreAddedAndRemovedOnTheSelectedTile()
	{
		OpenNew();
		Tap(2, 2);
		Clicks("Treasures", "Add Treasure");
		Assert.True(Level.TreasureOnTile(2, 2));
		Clicks("Remove Treasure");
		Assert.False(Level.TreasureOnTile(2, 2));
		Clicks("Add Treasure");

		Clicks("Zones", "Set Start Zone");
		Tap(5, 5);
		Clicks("Set Start Zone", "Add End Zone");
		Tap(6, 6);
		// An end zone goes on (5, 5), the tile selected at that click. Another goes on (6, 6) and
		// is removed at once, which leaves one.
		Clicks("Add End Zone", "Remove End Zone");
		Assert.Equal(new Vector3(5f, 0.5f, 5f), ((StartZone)UnityEngine.Object.FindObjectOfType(typeof(StartZone))).transform.position);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(StartZone)));
		Assert.Single(Level.EndZones);
		Assert.True(Level.EndZoneOnTile(5, 5));
		Assert.True(Level.TreasureOnTile(2, 2));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SecurityIsPlacedAndEditedThroughItsPanels()
	{
		OpenNew();
		AddSecurity();
		Guard guard = (Guard)Level.ObstacleOnTile(2, 2);
		Assert.Equal(2, guard.patrol.Waypoints.Count);
		// 6 matches 3 seconds each way between waypoints 3 tiles apart. The camera's 8 likewise
		// matches its 4 tiles each way.
		Assert.Equal(6, guard.GetTotalTime());
		SecurityCamera cam = (SecurityCamera)Level.ObstacleOnTile(2, 4);
		Assert.Equal(8, cam.GetTotalTime());
		MotionSensor beam = (MotionSensor)Level.ObstacleOnTile(7, 7);
		Assert.Equal(new Vector2(7f, 3f), beam.EndPoint);
		Assert.Equal(TileOrientation.East, TiledLevel.GetTileOrientation(beam.EndRot));
		Assert.Equal(2.5f, ((PressureSensor)Level.ObstacleOnTile(8, 8)).timeInOffState);

		// The guard's panel: its total time, its waypoints listed, one chosen and edited.
		Tap(2, 2);
		// Once the sensor is deselected, the panel shows the guard on the tapped tile (2, 2).
		Clicks("Deselect Pressure Sensor");
		Assert.Equal("6 seconds", GUI.Controls.Find(c => c.Kind == "TextField").Text);
		Clicks("Waypoint 2 (5, 2): wait 0s, walk 3s");
		Assert.NotNull(Control("Edit Waypoint 2"));
		// In Edit Waypoint, field 0 is the wait. A wait of 4 raises the total from 6 to 10.
		Console("field 0 4");
		Assert.Equal(10, guard.GetTotalTime());
		// Deleting the waypoint returns to the Edit Guard panel.
		Clicks("Delete Waypoint");
		Assert.Single(guard.patrol.Waypoints);
		Assert.NotNull(Control("Edit Guard"));

		// WaypointRenderer: a line per patrol and each waypoint's number on the screen.
		Clicks("Add New Waypoint");
		// The two line renderers match the two patrols, the guard's and the camera's.
		Assert.Equal(2, GameObject.Find("_Managers").GetComponentsInChildren<LineRenderer>().Length);
		Assert.Contains(GUI.Controls, c => c.Kind == "Label" && c.Text == "2");

		Clicks("Delete Guard");
		Assert.Null(Level.ObstacleOnTile(2, 2));
		Assert.NotNull(Control("Add Security"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PatrolViewPlaysAllPatrolsOverTheirCommonTime()
	{
		OpenNew();
		AddSecurity();
		// Tapping an empty tile and deselecting brings back the top panel, where Patrol View is.
		Tap(9, 9);
		Clicks("Deselect Pressure Sensor", "Patrol View");
		Console("wait 0.1");
		Assert.Null(Control("Security"));
		Guard guard = (Guard)Level.ObstacleOnTile(2, 2);
		Assert.NotNull(guard.patrol.GameTimer);

		// Halfway along the slider is half of 24 s, the least common multiple of 6 s and 8 s.
		GUIControl slider = GUI.Controls.Find(c => c.Kind == "HorizontalSlider");
		TapControl(slider);
		// Tapping the slider's middle sets the shared timer to 12 s, to within 0.1.
		Assert.Equal(12f, guard.patrol.GameTimer.Time, 1);
		Assert.NotNull(Control("00:12.000"));
		// Pressing ">" plays the timer, one second later it reads 13, and the button shows "||".
		Clicks(">");
		Console("wait 1");
		Assert.Equal(13f, guard.patrol.GameTimer.Time, 1);
		Assert.NotNull(Control("||"));

		// Each guard stands where its patrol puts it at the viewer's time, until the view is left.
		Transform actor = guard.transform.Find("GuardActor");
		Vector3 walked = guard.patrol.PositionByTime(guard.patrol.GameTimer.Time);
		Assert.True(walked.x > 2.5f, "walking at " + walked);
		// The actor stands 0.05 units above the patrol position for the timer's current time.
		Assert.True(Vector3.Distance(walked + new Vector3(0f, 0.05f, 0f), actor.position) < 0.05f, "guard at " + actor.position);
		Clicks("Back");
		// Back removes the timer, and the guard stays where it stood, within 0.1 units.
		Assert.Null(guard.patrol.GameTimer);
		Console("wait 0.5");
		Assert.True(Vector3.Distance(walked, actor.position) < 0.1f, "guard at " + actor.position);
		Assert.NotNull(Control("Patrol View"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SystemSavesLocallyAndOnlineTestsAndExits()
	{
		StartServer();
		File.WriteAllText(System.IO.Path.Combine(DataFolder, "server", "accounts.xml"), "<accounts><account username=\"ed\" longname=\"Ed\" password=\"pw\" email=\"e@x\" access=\"player\"/></accounts>");
		PlayerPrefs.SetString("login_remember", "yes");
		PlayerPrefs.SetString("login_username", "ed");
		PlayerPrefs.SetString("login_password", "pw");
		OpenNew();
		// Saving twice keeps the earlier file as Vault.level.backup.
		Clicks("System", "Save Local", "Save Local");
		string saved = System.IO.Path.Combine(DataFolder, "levels", "Vault.level");
		Assert.True(File.Exists(saved) && File.Exists(saved + ".backup"));
		Assert.Contains("<name string=\"Vault\" />", File.ReadAllText(saved));

		Clicks("Save Online");
		// On the server, the first upload becomes levels/1.level with an entry in levels.xml.
		Assert.True(StepUntil(() => File.Exists(System.IO.Path.Combine(DataFolder, "server", "levels", "1.level")), 5f));
		Assert.Contains("title=\"Vault\"", File.ReadAllText(System.IO.Path.Combine(DataFolder, "server", "levels.xml")));
		string server = Environment.GetEnvironmentVariable("GAME_SERVER");
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");	// the server is out of reach
		Clicks("Save Online");
		// With the server unreachable, some uploader ends in the Error state within 5 seconds.
		Assert.True(StepUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<LevelUploader>(), u => u.State == UploadState.Error), 5f));
		Environment.SetEnvironmentVariable("GAME_SERVER", server);

		// Test stays disabled until the level has both a start zone and an end zone.
		Assert.False(Control("Test").Enabled);
		Clicks("Zones");
		Tap(3, 3);
		Clicks("Set Start Zone");
		Tap(6, 3);
		Clicks("Add End Zone", "System");
		Assert.True(Control("Test").Enabled);
		Clicks("Test");
		Assert.Equal("LevelPlayer_Promo", Engine.LoadedScene);
		Assert.True(StepUntil(() => GameObject.Find("Player") != null, 3f));
		// The player starts on the start zone, at x 3.
		Assert.Equal(3f, GameObject.Find("Player").transform.position.x, 2);

		OpenNew();
		Clicks("System", "Exit");
		Assert.Equal("LevelEditor", Engine.LoadedScene);
		// Exit asks again; only the second tap leaves, to MenuExperiment.
		Clicks("Are you sure? Tap again.");
		Assert.Equal("MenuExperiment", Engine.LoadedScene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BackToEditorButtonReturnsFromTheTestToTheEditor()
	{
		OpenNew();
		Clicks("Zones");
		Tap(3, 3);
		Clicks("Set Start Zone");
		Tap(6, 3);
		Clicks("Add End Zone", "System", "Test");
		Assert.True(StepUntil(() => GameObject.Find("Player") != null, 3f));
		BackToEditorButton back = (BackToEditorButton)UnityEngine.Object.FindObjectOfType(typeof(BackToEditorButton));
		Assert.NotNull(back);
		// The console clicks a button by its object's name.
		Console("click " + back.name);
		Assert.Equal("LevelEditor", Engine.LoadedScene);
		Assert.True(StepUntil(Ready));
	}

	[Fact]
	public void WallsFollowTheSelectedNeighboursAndTurnToThem()
	{
		OpenNew();
		Clicks("Multi-selection");
		foreach (int[] p in new[] { new[] { 2, 2 }, new[] { 3, 2 }, new[] { 4, 2 }, new[] { 3, 3 }, new[] { 3, 4 }, new[] { 7, 7 } }) Tap(p[0], p[1]);
		Clicks("Wall Selected Tiles");
		// (3, 2) has neighbours (2, 2), (4, 2) and (3, 3), making a tee. (3, 3) lies between (3,
		// 2) and (3, 4), making a straight wall. (7, 7) has no selected neighbour and stays floor.
		Assert.Equal("wall_end West", T(2, 2).tileType + " " + T(2, 2).tileOrientation);
		Assert.Equal("wall_tee East", T(3, 2).tileType + " " + T(3, 2).tileOrientation);
		Assert.Equal("wall_end East", T(4, 2).tileType + " " + T(4, 2).tileOrientation);
		Assert.Equal("wall_straight South", T(3, 3).tileType + " " + T(3, 3).tileOrientation);
		Assert.Equal("wall_end South", T(3, 4).tileType + " " + T(3, 4).tileOrientation);
		Assert.Equal("floor", T(7, 7).tileType);
	}

	[Fact]
	public void RotationGoesRoundBothWays()
	{
		OpenNew();
		Tap(1, 1);
		List<TileOrientation> seen = new List<TileOrientation>();
		for (int i = 0; i < 4; i++) { Console("click CW ->"); seen.Add(T(1, 1).tileOrientation); }
		for (int i = 0; i < 4; i++) { Console("click <- ACW"); seen.Add(T(1, 1).tileOrientation); }
		// Clockwise runs North, West, South, East, back to North; anticlockwise runs the reverse.
		Assert.Equal(new[] { TileOrientation.West, TileOrientation.South, TileOrientation.East, TileOrientation.North,
			TileOrientation.East, TileOrientation.South, TileOrientation.West, TileOrientation.North }, seen);
	}

	[Fact]
	public void SingleSelectionMovesMultiSelectionGathersAndTogglesTiles()
	{
		OpenNew();
		Tap(1, 1);
		Tap(2, 1);
		// In single selection, a new tap replaces the selected tile.
		Assert.Equal(new[] { "2,1" }, Selected());
		Clicks("Multi-selection");
		Tap(3, 1);
		Tap(4, 1);
		// In multi-selection, tapping a selected tile removes it, so (3, 1) drops out.
		Tap(3, 1);
		Assert.Equal(new[] { "2,1", "4,1" }, Selected());
		// Alpha4 sets wall_end on every selected tile.
		Console("key Alpha4");
		Assert.Equal("wall_end", T(2, 1).tileType);
		Assert.Equal("wall_end", T(4, 1).tileType);
		Clicks("Multi-selection");
		Console("wait 0.1");
		// Leaving multi-selection keeps only the most recently selected tile, (4, 1).
		Assert.Equal(new[] { "4,1" }, Selected());

		// A press that slips two pixels is still a tap.
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(5f, 0f, 1f));
		Console(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {1}", p.x, p.y, p.x + 2f));
		// The 2-pixel drag selects (5, 1).
		Assert.Equal(new[] { "5,1" }, Selected());
	}

	[Fact]
	public void ASavedLevelLoadsBackWithItsGuardsWaypointsSensorsAndZones()
	{
		OpenNew();
		AddSecurity();
		// The zones go on (8, 8), the tile still selected after AddSecurity.
		Clicks("Zones", "Add End Zone", "Set Start Zone", "System", "Save Local");
		string file = System.IO.Path.Combine(DataFolder, "levels", "Vault.level");

		// Loaded back from the local file, and from the server by id.
		OpenExisting("local", 0);
		AssertLoadedBack();
		Directory.CreateDirectory(System.IO.Path.Combine(DataFolder, "server", "levels"));
		// The same file, copied as the server's level 7, is loaded online by that id.
		File.Copy(file, System.IO.Path.Combine(DataFolder, "server", "levels", "7.level"));
		StartServer();
		OpenExisting("online", 7);
		AssertLoadedBack();
		Assert.Empty(Engine.Exceptions);
	}

	static Tileset NewTileset(string path, string xml)
	{
		// The resource is registered before the Tileset component is created, and it returns the
		// given XML.
		Engine.RegisterResource(path, () => new TextAsset(xml));
		return new GameObject("Tiles").AddComponent<Tileset>();
	}

	static string TileType(string name, string asset, string connections)
	{
		return "<tiletype name=\"" + name + "\" asset=\"Tiles/" + asset + "\" connections=\"" + connections + "\" order=\"0\"/>";
	}

	[Fact]
	public void ATilesetReadsPastAnXmlDeclarationAndALoadKeepsNothingOfTheOneBefore()
	{
		OpenNew(8);
		Tileset t = NewTileset("tilesets/test_two", "<?xml version=\"1.0\" encoding=\"utf-8\"?><tileset>" + TileType("floor", "floor", "") + TileType("wall_end", "wall_end", "N") + "</tileset>");
		Engine.RegisterResource("tilesets/test_one", () => new TextAsset("<tileset>" + TileType("floor", "floor", "") + "</tileset>"));
		// With thumbnails turned off, none exist even 30 frames after loading.
		t.GenerateThumbnails = false;
		t.LoadTileset("tilesets/test_two");
		Assert.True(StepUntil(() => t.State == TilesetDownloadState.DownloadComplete));
		Assert.Equal(2, t.TileCount);
		Engine.Step(30);
		Assert.Equal(0, t.GetThumbnailCount());

		TileOrientation turn;
		t.LoadTileset("tilesets/test_one");
		Assert.True(StepUntil(() => t.State == TilesetDownloadState.DownloadComplete));
		// After test_one loads, no type with connection N is left; wall_end from test_two is gone.
		Assert.Null(t.GetTileByDirectionsNeeded("N", out turn));
		t.LoadTileset("tilesets/test_two");
		// A second load started before the first finishes leaves only test_one's single type.
		t.LoadTileset("tilesets/test_one");
		Assert.True(StepUntil(() => t.State == TilesetDownloadState.DownloadComplete));
		Assert.Equal(1, t.TileCount);
	}

	[Fact]
	public void ATileWithoutThumbnailHasNoneAndAListThatFailsToDownloadIsAnError()
	{
		OpenNew(8);
		Tileset t = NewTileset("tilesets/test_ghost", "<tileset>" + TileType("ghost", "none", "") + TileType("floor", "floor", "") + "</tileset>");
		t.LoadTileset("tilesets/test_ghost");
		Assert.True(StepUntil(() => t.State == TilesetDownloadState.DownloadComplete && t.GetThumbnailCount() == 1));
		// The ghost type's thumbnail, slot 0, is null, and only the floor type counts.
		Assert.Null(t.GetThumbnail(0));

		StartServer();
		// A list missing on the server puts the tileset into Error.
		t.LoadTileset(Environment.GetEnvironmentVariable("GAME_SERVER") + "/tilesets/missing.xml");
		Assert.True(StepUntil(() => t.State != TilesetDownloadState.DownloadingList));
		Assert.Equal(TilesetDownloadState.Error, t.State);
	}

	[Fact]
	public void AnEmptyUnfocusedNumberFieldTakesItsRangeAndPatrolHuesKeepTheirOrder()
	{
		NumberTextField field = new NumberTextField();
		float value = 3f;
		field.Draw(new Rect(0, 0, 50, 20), ref value, NumberTextField.Clamp(1f, 5f));
		// An empty field that isn't focused sets the value to the clamp's lower bound, 1.
		Assert.Equal(1f, value);
		// Hue 120 at full saturation and value gives pure green.
		Assert.Equal(new Color(0f, 1f, 0f, 1f), UniqueColorGenerator.ColorFromHSV(120, 1, 1));
	}

	static void AssertLoadedBack()
	{
		Assert.Equal("Vault", Level.title);
		Guard guard = (Guard)Level.ObstacleOnTile(2, 2);
		Assert.Equal(new[] { "2,2", "5,2" }, guard.patrol.Waypoints.ConvertAll(w => w.x + "," + w.y));
		// Each loaded waypoint points back to the guard that owns it.
		Assert.Same(guard, guard.patrol.Waypoints[1].waypointOwner);
		Assert.IsType<SecurityCamera>(Level.ObstacleOnTile(2, 4));
		MotionSensor beam = (MotionSensor)Level.ObstacleOnTile(7, 7);
		Assert.Equal(new Vector2(7f, 3f), beam.EndPoint);
		Assert.Equal(TileOrientation.East, TiledLevel.GetTileOrientation(beam.EndRot));
		Assert.Equal(2.5f, ((PressureSensor)Level.ObstacleOnTile(8, 8)).timeInOffState);
		// Loaded back, (8, 8) holds both the end zone and the start zone. Together they make the
		// level playable.
		Assert.True(Level.EndZoneOnTile(8, 8));
		Assert.Equal(new Vector3(8f, 0.5f, 8f), ((StartZone)UnityEngine.Object.FindObjectOfType(typeof(StartZone))).transform.position);
		Assert.True(Level.IsPlayableLevel());
	}
}
