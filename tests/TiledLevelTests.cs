// A TiledLevel round trip, through the game's own saving (SaveToXML(true), which writes
// through LocalResourceManager into the data folder's levels/) and loading (BeginLoadFromFile);
// the download of a tile's asset bundle.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds, saves and loads levels through the game's own code and checks the result by the objects
/// placed in the scene.
/// </summary>
public class TiledLevelTests : GameTest
{
	/// <summary>Each tile's type and turn, then where the treasure, start and end zones stand.</summary>
	static string Describe(TiledLevel level)
	{
		// Columns run x outer, y inner, each tile as "x,y=type/orientation " with a trailing
		// space, e.g. "0,0=wall_corner/East 0,1=floor/North ".
		string tiles = "";
		for (int x = 0; x < level.LevelWidth; x++)
			for (int y = 0; y < level.LevelDepth; y++)
				tiles += x + "," + y + "=" + level.GetTile(x, y).tileType + "/" + level.GetTile(x, y).tileOrientation + " ";
		return tiles + "| treasure " + Places<Treasure>() + "| start " + Places<StartZone>() + "| end " + Places<EndZone>();
	}

	static string Places<T>() where T : Component
	{
		// Positions are rounded to whole tiles as "x,z" and sorted as strings, so the order of
		// creation does not matter: "1,1 2,2".
		return string.Join(" ", Object.FindObjectsOfType<T>().Select(c => Mathf.RoundToInt(c.transform.position.x) + "," + Mathf.RoundToInt(c.transform.position.z)).OrderBy(s => s));
	}

	[Fact]
	public void LevelSavedToTheDataFolderLoadsBackWithTheSameObjectsOnTheSameTiles()
	{
		// The manager keeps the level folder of the data folder it was first made in.
		typeof(LocalResourceManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		TiledLevel level = new GameObject("LevelRoot").AddComponent<TiledLevel>();
		level.tilesetLocation = "tilesets/villainsLair";
		// Tiles can only be set once the tileset has finished downloading.
		Assert.True(StepUntil(() => level.LevelTileset != null && level.LevelTileset.State == TilesetDownloadState.DownloadComplete));
		level.ResizeLevel(4, 3);
		// Fills every tile; untouched tiles then read floor facing North, as the check below
		// shows.
		level.ReplaceAll();
		level.SetTileType(0, 0, "wall_corner");
		level.SetTileOrientation(0, 0, TileOrientation.East);
		level.SetTileType(3, 2, "wall_end");
		level.SetTileOrientation(3, 2, TileOrientation.South);
		level.AddTreasure(1, 1);
		level.AddTreasure(2, 2);
		level.SetStartZone(1, 2);
		level.AddEndZone(3, 0);
		level.title = "RoundTrip";
		// One frame so the placed treasures and zones are in the scene before Describe searches
		// for them.
		Engine.Step();
		string saved = Describe(level);
		Assert.Contains("0,0=wall_corner/East 0,1=floor/North", saved);
		Assert.EndsWith("| treasure 1,1 2,2| start 1,2| end 3,0", saved);

		// Saved under the level's title, so the file is RoundTrip.level in the data folder's
		// levels.
		level.SaveToXML(true);
		string file = System.IO.Path.Combine(DataFolder, "levels", "RoundTrip.level");
		Assert.True(File.Exists(file));
		Object.DestroyImmediate(level.gameObject);
		// The start and end zones outlive the level's destruction here, so they are removed by
		// hand; otherwise Places would list old and new zones together.
		foreach (Component zone in Object.FindObjectsOfType<StartZone>().Cast<Component>().Concat(Object.FindObjectsOfType<EndZone>()))
			Object.DestroyImmediate(zone.gameObject);

		TiledLevel loaded = new GameObject("LevelRoot").AddComponent<TiledLevel>();
		loaded.BeginLoadFromFile(file);
		// A hash is set once loading has finished.
		Assert.True(StepUntil(() => loaded.LevelHash != null));
		Assert.Equal("RoundTrip", loaded.title);
		Assert.Equal(saved, Describe(loaded));
	}

	[Fact]
	public void ALevelNamedWithAnAccentedLetterIsSavedAsItIs()
	{
		// Cleared so the manager is made again with this test's data folder.
		typeof(LocalResourceManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.LoadXml("<tiledlevel><name string=\"Café\"/></tiledlevel>");
		Assert.True(LocalResourceManager.Instance.SaveLevel("Café", doc));
		// The accented name reaches both the file name and the file's text unchanged.
		Assert.Contains("\"Café\"", File.ReadAllText(System.IO.Path.Combine(DataFolder, "levels", "Café.level")));
	}

	[Fact]
	public void ASecondLevelLoadedIntoTheSameLevelReplacesTheFirstOnesObjects()
	{
		PlayerPrefs.SetString("selected_level_data_path", "Levels/Pack0/laserhall");
		Load("LevelPlayer_Promo");
		Assert.True(StepUntil(() => GameManager.Instance.GetCurrentTiledLevel() != null && GameManager.Instance.GetCurrentTiledLevel().LevelHash != null));
		TiledLevel level = GameManager.Instance.GetCurrentTiledLevel();
		string first = level.LevelHash;
		level.BeginLoadFromString(((TextAsset)Resources.Load("Levels/Pack0/nightwatch")).text);
		// The hash changes once the second level has loaded into the same TiledLevel.
		Assert.True(StepUntil(() => level.LevelHash != first));
		// One more frame before counting, so objects removed during the reload are gone.
		Engine.Step();
		// No sensor from the first level is left, and only the second level's guard, treasure and
		// end zone are found.
		Assert.Empty(Object.FindObjectsOfType<MotionSensor>());
		Assert.Single(Object.FindObjectsOfType<Guard>());
		Assert.Equal("3,1", Places<Treasure>());
		Assert.Equal("1,7", Places<EndZone>());
	}

	[Fact]
	public void TwoDownloadsOfTheSameTileBundleBothComplete()
	{
		// Port 0 lets the system pick a free port, which is read and released for the HTTP
		// listener to use.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using (HttpListener other = new HttpListener())
		{
			other.Prefixes.Add("http://127.0.0.1:" + port + "/");
			other.Start();
			// Two pending requests are accepted, one for each downloader, and each is answered
			// with a short body.
			for (int i = 0; i < 2; i++)
				other.BeginGetContext(r =>
				{
					HttpListenerResponse reply = other.EndGetContext(r).Response;
					byte[] body = System.Text.Encoding.UTF8.GetBytes("bundle");
					reply.OutputStream.Write(body, 0, body.Length);
					reply.Close();
				}, null);
			// Points the game's server setting at the local listener.
			System.Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
			// A fresh GUID in the path makes the URL new to this run; both downloaders fetch it at
			// the same time.
			string url = "http://tiles.example/" + System.Guid.NewGuid().ToString("N") + "/floor.unity3d.PC";
			GameObject holder = new GameObject("Tiles");
			Downloader first = holder.AddComponent<Downloader>(), second = holder.AddComponent<Downloader>();
			first.StartDownload(url);
			second.StartDownload(url);
			Assert.True(StepUntil(() => first.State == DownloadState.Completed && second.State == DownloadState.Completed));
		}
	}
}
