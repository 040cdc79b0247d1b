/*
 * Builds a grid level in a Unity scene and keeps it in step with a "tiledlevel" XML document. The
 * level is a 2D array of Tile components plus the treasures, start and end zones and security
 * obstacles placed on it. Loading happens in two phases. BeginLoadFromXML clears the old entities,
 * reads the name and tileset, starts loading the tileset and parks the document in
 * loadWaitingOnTileset; when EventFired later sees "TilesetDownloadComplete", CompleteLoadFromXML
 * builds the grid and entities, fires "LevelLoadCompleted" and hashes the document. Grid cell (x,
 * y) sits at world (x, 0, y), so saved coordinates are read back from transform x and z.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using System;

/// <summary>
/// Becomes GameManager's current level in Start and receives GameManager events while enabled;
/// EventFired is the entry point for the asynchronous load steps.
/// </summary>
public class TiledLevel : MonoBehaviour, IGMEventListener
{
	/// <summary>
	/// Path given to Tileset.LoadTileset. It is written to the "tileset" element on save and
	/// replaced from that element on load.
	/// </summary>
	public string tilesetLocation;
	/// <summary>
	/// Grid size along world x; zero until the first ResizeLevel, so every loop bounded by it runs
	/// no iterations before then.
	/// </summary>
	private int levelWidth;
	/// <summary>
	/// Grid size along world z, matching the second index of tiles.
	/// </summary>
	private int levelDepth;
	/// <summary>
	/// Indexed [x, y], where y maps to world z; null until the first ResizeLevel.
	/// </summary>
	private Tile[,] tiles;
	private GameObject levelRoot;
	
	// Various static gameObject objects and lists of those things
	private GameObject treasurePrefab;
	/// <summary>
	/// Record of placed treasures used by SaveToXML and the per-tile queries; the treasure objects
	/// are parented under this level.
	/// </summary>
	private List<Treasure> treasures;
	
	private GameObject startZonePrefab;
	/// <summary>
	/// At most one start zone exists, because SetStartZone destroys any previous one before
	/// creating another.
	/// </summary>
	private StartZone startZone;
	
	private GameObject endZonePrefab;
	/// <summary>
	/// Multiple end zones are allowed, but AddEndZone keeps at most one per cell.
	/// </summary>
	private List<EndZone> endZones;

	// Obstacles for levels
	public GameObject guardPrefab;
	public GameObject waypointPrefab;
	public GameObject securityCameraPrefab;
	public GameObject motionSensorPrefab;
	public GameObject pressureSensorPrefab;
	public GameObject doorKeyPrefab;
	/// <summary>
	/// Every obstacle made by AddObstacle; SaveToXML writes exactly these, so an obstacle created
	/// any other way is not saved.
	/// </summary>
	private List<Security> securities;
	/// <summary>
	/// Filled from tile models during CompleteLoadFromXML and emptied at the start of each
	/// BeginLoadFromXML.
	/// </summary>
	private List<SensorDoor> sensorDoors;

	// Boundary collidesr to prevent stuff walking out into the void
	private GameObject[] boundaries;
	/// <summary>
	/// Rebuilt on each ResizeLevel so it always matches the current grid size.
	/// </summary>
	private GameObject floorCollider;

	/// <summary>
	/// Kept so EventFired can match a "xmlDownloadComplete" event's first argument to this download
	/// and ignore events from other downloaders.
	/// </summary>
	private Downloader levelDownloader;
	
	// Tileset
	private Tileset tileset;
	
	// Save / Publish
	public string title = "Untitled";
	/// <summary>
	/// Only used on remote saves, where it is passed to the uploader along with the title.
	/// </summary>
	public bool publish = false;
	
	// A couple states for picking up loadFromXml operations that have to be held onto while
	// another dependency resolves
	private XmlDocument loadWaitingOnTileset = null;

	// Level MD5 hash
	private string levelHash;

	/// <summary>
	/// Awake runs before OnEnable and Start, so the lists below exist before any load or placement
	/// call reaches this component. Resources.Load followed by "as GameObject" gives null for a
	/// missing asset.
	/// </summary>
	void Awake()
	{
		// Initialize all the constant prefabs
		// Some of these can be null. That's ok! We null check them before they are used.
		treasurePrefab = Resources.Load("Prefabs/Pickups/Treasure") as GameObject;
		
		startZonePrefab = Resources.Load("Prefabs/Zones/StartZone") as GameObject;
		endZonePrefab = Resources.Load("Prefabs/Zones/EndZone") as GameObject;
		
		guardPrefab = Resources.Load("Prefabs/Obstacles/Guard") as GameObject;
		waypointPrefab = Resources.Load("Prefabs/Obstacles/Waypoint") as GameObject;
		securityCameraPrefab = Resources.Load("Prefabs/Obstacles/SecurityCamera") as GameObject;
		motionSensorPrefab = Resources.Load("Prefabs/Obstacles/MotionSensor") as GameObject;
		pressureSensorPrefab = Resources.Load("Prefabs/Obstacles/PressureSensor") as GameObject;
		doorKeyPrefab = Resources.Load("Prefabs/Obstacles/DoorKey") as GameObject;
		
		// All four lists are created once and reused; loading clears them instead of replacing
		// them.
		treasures = new List<Treasure>();
		endZones = new List<EndZone>();
		securities = new List<Security>();
		sensorDoors = new List<SensorDoor>();
	}
	
	void Start()
	{
		// Registers first, so anything reacting to "levelResized" can already find this level
		// through GameManager.
		GameManager.Instance.SetCurrentTiledLevel(this);
		
		// Loads a tileset only when one is set on the component; levels loaded from XML start
		// their own tileset load in BeginLoadFromXML.
		if(tilesetLocation != null && tilesetLocation.Length > 0)
		{
			LoadTileset();
		}
		
		GameManager.Instance.FireEvent(new GMEvent("levelResized"));
	}
	
	void OnDestroy()
	{
		// Clears the current-level slot only while it still points at this object, so a level
		// registered in the meantime is left in place; the Exists check skips the call when no
		// GameManager is around.
		if(GameManager.Exists && GameManager.Instance.GetCurrentTiledLevel() == this)
		{
			GameManager.Instance.SetCurrentTiledLevel(null);
		}
	}
	
	void OnEnable()
	{
		// Listener registration follows the enabled state, so a disabled level does not react to
		// download or tileset events.
		GameManager.Instance.RegisterIGMEventListener(this);
	}

	void OnDisable()
	{
		GameManager.DeregisterIGMEventListener(this);
	}
		
	#region LOADING AND SAVING

	/// <summary>
	/// Replaces any existing Tileset component and starts loading from tilesetLocation. Completion
	/// is picked up by EventFired through "TilesetDownloadComplete", which either finishes a parked
	/// XML load or refills the grid with the default tile.
	/// </summary>
	private void LoadTileset()
	{
		if(tileset != null)
		{
			// Unity's Destroy is deferred to the end of the frame; the field is cleared at once so
			// the new component is the one used from here on.
			Destroy(tileset);
			tileset = null;
		}
		
		tileset = gameObject.AddComponent<Tileset>();
		tileset.LoadTileset(tilesetLocation);
	}
	
	public int LevelWidth
	{
		get {
			return levelWidth;
		}
	}
	
	public int LevelDepth
	{
		get {
			return levelDepth;
		}
	}
	
	public GameObject LevelRoot
	{
		get {
			return levelRoot;
		}
	}
	
	public Tileset LevelTileset
	{
		get {
			return tileset;
		}
	}
	
	public List<EndZone> EndZones {
		get {
			return endZones;
		}
	}

	public string LevelHash {
		get {
			return levelHash;
		}
	}

	/// <summary>
	/// Writes the layout the loaders expect: a tiledlevel root with name, author, tileset, grid
	/// (one tile child per cell), treasures, securities, an optional startzone and endzones.
	/// saveLocal picks between LocalResourceManager and a LevelUploader component.
	/// </summary>
	public void SaveToXML(bool saveLocal)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("tiledlevel");
		doc.AppendChild(root);
		
		// Level Name
		XmlElement levelName = doc.CreateElement("name");
		levelName.SetAttribute("string", title);
		root.AppendChild(levelName);

		// Author ID #
		XmlElement authorID = doc.CreateElement("author");
		authorID.SetAttribute("string", "author id here");
		root.AppendChild(authorID);

		// Tileset
		XmlElement xmlTileset = doc.CreateElement("tileset");
		xmlTileset.SetAttribute("string", tilesetLocation);
		root.AppendChild(xmlTileset);
		
		// Size
		XmlElement size = doc.CreateElement("grid");
		size.SetAttribute("width", LevelWidth.ToString());
		size.SetAttribute("depth", LevelDepth.ToString());
		root.AppendChild(size);
		
		// x is the outer loop, so tiles are written column by column. Loading does not depend on
		// this order because each tile carries its own x and y.
		for(int x = 0; x < LevelWidth; ++x)
		{
			for(int y = 0; y < LevelDepth; ++y)
			{
				XmlElement newTile = doc.CreateElement("tile");
				newTile.SetAttribute("x", x.ToString());
				newTile.SetAttribute("y", y.ToString());
				// Type and orientation are stored as strings, the orientation being the enum name,
				// for example "West", which SetTileOrientation(int, int, string) reads back.
				newTile.SetAttribute("type", GetTileType(x,y));
				newTile.SetAttribute("ori", GetTileOriString(x,y));
				size.AppendChild(newTile);
			}
		}
		
		// Treasures
		XmlElement xmlTreasures = doc.CreateElement("treasures");
		root.AppendChild(xmlTreasures);
		
		foreach(Treasure t in treasures)
		{
			XmlElement newTreasure = doc.CreateElement("treasure");
			// Adding 0.1 before truncating keeps float drift from dropping a cell: 2.9999 becomes
			// 3.0999 and truncates to 3. The y attribute comes from world z.
			newTreasure.SetAttribute("x", ((int)(t.transform.position.x + 0.1f)).ToString());
			newTreasure.SetAttribute("y", ((int)(t.transform.position.z + 0.1f)).ToString());
			xmlTreasures.AppendChild(newTreasure);
		}

		// Securities (guards & co.)
		XmlElement xmlSecurities = doc.CreateElement("securities");
		root.AppendChild(xmlSecurities);

		print ("TiledLevel: Adding " + securities.Count + " securities to XML document");
		foreach(Security s in securities)
		{
			print ("TiledLevel: Adding " + s + " to XML document");
			XmlElement newSecurity = doc.CreateElement("security");
			newSecurity.SetAttribute("x", ((int)(s.transform.position.x + 0.1f)).ToString());
			newSecurity.SetAttribute("y", ((int)(s.transform.position.z + 0.1f)).ToString());
			// The type attribute is the runtime class name; for a class outside any namespace this
			// is the bare name, such as "Guard", which is what CompleteLoadFromXML compares
			// against.
			newSecurity.SetAttribute("type", s.GetType().ToString());
			xmlSecurities.AppendChild(newSecurity);
			
			// Exact type equality, so only objects whose runtime class is exactly Guard or
			// MotionSensor take these branches.
			if(s.GetType() == typeof(Guard))
			{
				Guard g = (Guard)s;
				if(g.patrol != null)
				{
					g.patrol.ToXML(doc, newSecurity);
				}
				if(g.DoorKey != null)
				{
					g.DoorKey.ToXML(doc, newSecurity);
				}
			} else if(s.GetType() == typeof(MotionSensor))
			{
				MotionSensor m = (MotionSensor)s;
				
				XmlElement start = doc.CreateElement("startpoint");
				// The loader reads only "ori" from startpoint; from endpoint it reads ori, x and
				// y, and moves EndPointGO to that cell.
				start.SetAttribute("x", ((int)(m.StartPoint.x + 0.1f)).ToString());
				start.SetAttribute("y", ((int)(m.StartPoint.y + 0.1f)).ToString());
				start.SetAttribute("ori", GetTileOrientation(m.StartRot).ToString());
				newSecurity.AppendChild(start);
				
				XmlElement end = doc.CreateElement("endpoint");
				end.SetAttribute("x", ((int)(m.EndPoint.x + 0.1f)).ToString());
				end.SetAttribute("y", ((int)(m.EndPoint.y + 0.1f)).ToString());
				end.SetAttribute("ori", GetTileOrientation(m.EndRot).ToString());
				newSecurity.AppendChild(end);
			}
			
			// Separate if rather than else-if; the types are distinct, so at most one of the
			// branches runs for a given object.
			if(s.GetType() == typeof(PressureSensor))
			{
				PressureSensor p = (PressureSensor)s;
				p.ToXML(doc, newSecurity);
			}
		}
		
		// StartZone
		if(startZone != null)
		{
			XmlElement xmlStartZone = doc.CreateElement("startzone");
			xmlStartZone.SetAttribute("x", ((int)(startZone.transform.position.x + 0.1f)).ToString());
			xmlStartZone.SetAttribute("y", ((int)(startZone.transform.position.z + 0.1f)).ToString());
			root.AppendChild(xmlStartZone);
		}
		
		// EndZones
		XmlElement xmlEndZones = doc.CreateElement("endzones");
		root.AppendChild(xmlEndZones);
		
		foreach(EndZone e in endZones)
		{
			XmlElement newEndZone = doc.CreateElement("endzone");
			newEndZone.SetAttribute("x", ((int)(e.transform.position.x + 0.1f)).ToString());
			newEndZone.SetAttribute("y", ((int)(e.transform.position.z + 0.1f)).ToString());
			xmlEndZones.AppendChild(newEndZone);
		}

		// Figure out where to save it to, and save!
		if(saveLocal)
		{
			// Local saves are keyed by title, so saving a second level with the same title goes to
			// the same name in LocalResourceManager.
			bool saveSuccessful = LocalResourceManager.Instance.SaveLevel(title, doc);
		}
		else
		{
			// Adds a fresh uploader component on every remote save and hands it the title, publish
			// flag and document.
			LevelUploader uploader = gameObject.AddComponent("LevelUploader") as LevelUploader;
			uploader.StartUpload("www.levelhost.example/masterthief/webservices/upload_level.php", title, publish, doc);
		}
		
	}
	
	
	
	/// <summary>
	/// Parses the file synchronously. Exceptions from doc.Load are not caught here and reach the
	/// caller, unlike the string and resource loaders.
	/// </summary>
	public void BeginLoadFromFile(string filename)
	{
		GameManager.Instance.FireEventWithName("LevelLoadStarted");
		XmlDocument doc = new XmlDocument();
		doc.Load(filename);
		BeginLoadFromXML(doc);
	}
	
	/// <summary>
	/// Asynchronous: the downloader's result comes back as "xmlDownloadComplete" in EventFired,
	/// which passes the text to BeginLoadFromXML.
	/// </summary>
	public void BeginLoadFromURL(string url)
	{
		GameManager.Instance.FireEventWithName("LevelLoadStarted");
		levelDownloader = (Downloader)gameObject.AddComponent("Downloader");
		levelDownloader.StartDownload(url);
		GameManager.Instance.RegisterIGMEventListener(this);
	}
	
	/// <summary>
	/// Maps a local id to a Resources path. A null path sends the game back to MainMenu; a missing
	/// asset makes xml.text throw, and the catch below logs it.
	/// </summary>
	public void BeginLoadFromLocalResource(int id)
	{
		GameManager.Instance.FireEventWithName("LevelLoadStarted");
		string levelFile = LocalResourceManager.Instance.GetLevelFile(id);
		if(levelFile == null)
		{
			print ("Warning: Attempting to load invalid local level.");
			Application.LoadLevel("MainMenu");
			return;
		}
		
		TextAsset xml = Resources.Load(levelFile) as TextAsset;
		try 
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml.text);
			BeginLoadFromXML(doc);
		}
		catch(Exception e)
		{
			Debug.Log("TiledLevel: BeginLoadFromLocalResource exception: " + e.Message);
		}
	}
	
	/// <summary>
	/// "LevelLoadStarted" fires before parsing, so listeners hear it even when the XML turns out to
	/// be malformed and is only logged.
	/// </summary>
	public void BeginLoadFromString(string xml)
	{
		GameManager.Instance.FireEventWithName("LevelLoadStarted");
		try 
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			BeginLoadFromXML(doc);
		}
		catch(Exception e)
		{
			Debug.Log("TiledLevel: BeginLoadFromString exception: " + e.Message);
		}
	}
	
	
	/// <summary>
	/// Phase one of a load. It clears the old entities and reads only the name, author and tileset;
	/// grid and entity nodes wait for CompleteLoadFromXML. Existing tiles are not cleared here,
	/// because ResizeLevel later reuses every tile that falls inside the new size.
	/// </summary>
	public void BeginLoadFromXML(XmlDocument xmlDocument)
	{
		try
		{
			// Destroy previous stuff
			while(treasures.Count > 0)
			{
				// Always removes index 0 until the list is empty. Destroy is deferred, so the
				// objects stay in the scene until the end of the frame.
				Destroy(treasures[0].gameObject);
				treasures.RemoveAt(0);
			}
			while(securities.Count > 0)
			{
				Destroy(securities[0].gameObject);
				securities.RemoveAt(0);
			}
			while(endZones.Count > 0)
			{
				Destroy(endZones[0].gameObject);
				endZones.RemoveAt(0);
			}
			if(startZone != null)
			{
				Destroy(startZone.gameObject);
				startZone = null;
			}
			// Sensor doors belong to tile models and are not destroyed here; the list is refilled
			// from the new tiles.
			sensorDoors.Clear();
			
			// Flags indicating readyness, etc.
			string title = string.Empty;
			string author = string.Empty;
			bool isTilesetFound = false;
			
			// Set level data, but wait on the grid & dependencies until the tile types load up.
			XmlNode root = xmlDocument.ChildNodes[0];
			// The first child node must be the tiledlevel element. A document that starts with an
			// XML declaration or comment has that node first and is rejected.
			if(root.Name == "tiledlevel")
			{
				foreach(XmlNode node in root)
				{
					if(node.Name == "name")
					{
						// "this." is needed because a local variable named title shadows the
						// field.
						this.title = node.Attributes["string"].Value;
					}
					else if (node.Name == "author")
					{
						author = node.Attributes["string"].Value;
					}
					else if(node.Name == "tileset")
					{
						isTilesetFound = true;
						tilesetLocation = node.Attributes["string"].Value;
						// Parks the whole document; CompleteLoadFromXML picks it up once the
						// tileset reports completion. A second tileset element would restart the
						// load with its own path.
						LoadTileset();
						loadWaitingOnTileset = xmlDocument;
					}
				}
			}
			else
			{
				print("Error: This is not a valid tileset XML document.");
				return;
			}
			
			// Sanity checks; if any of these aren't met, abort!
			if(!isTilesetFound)
			{
				// With no tileset element nothing is parked, so phase two never runs for this
				// document.
				print ("Warning: The specified level was missing critical data. Aborting.");
				Application.LoadLevel("MainMenu");
			}
		}
		catch(Exception e)
		{
			Debug.Log("TiledLevel: BeginLoadFromXML exception: " + e.Message);
		}
	}
	
	/// <summary>
	/// Phase two, run only from EventFired. It handles root children in document order. SaveToXML
	/// writes grid before securities, so door keys find their tiles when their door coordinates are
	/// looked up.
	/// </summary>
	private void CompleteLoadFromXML()
	{
		try
		{
			// We've hit the continuation state, so kill that first.
			XmlDocument xmlDocument = loadWaitingOnTileset;
			// The parked document is cleared first, so a later tileset event runs ReplaceAll
			// instead of reloading this document.
			loadWaitingOnTileset = null;
			bool isGridFound = false;
			
			// We should have everything except the grid; iterate over the loaded document *first* for grid.
			XmlNode root = xmlDocument.ChildNodes[0];
			if(root.Name == "tiledlevel")
			{
				foreach(XmlNode node in root)
				{
					if(node.Name == "grid")
					{
						isGridFound = true;
						// Aborting here returns early, so neither "LevelLoadCompleted" nor the
						// hash happens for this load.
						if(node.Attributes["width"] == null || node.Attributes["depth"] == null)
						{
							print ("Warning: Level XML missing grid size attributes. Aborting.");
							Application.LoadLevel("MainMenu");
							return;
						}
						
						int newWidth = int.Parse(node.Attributes["width"].Value);
						int newDepth = int.Parse(node.Attributes["depth"].Value);
						
						// ResizeLevel keeps the tiles that overlap the old grid, so cells missing
						// from the XML keep their previous model and orientation.
						ResizeLevel (newWidth, newDepth);
						
						foreach(XmlNode tile in node)
						{
							if(tile.Name == "tile")
							{
								string type = tile.Attributes["type"].Value;
								string ori = tile.Attributes["ori"].Value;
								
								string sx = tile.Attributes["x"].Value;
								int x = int.Parse(sx);
								string sy = tile.Attributes["y"].Value;
								int y = int.Parse(sy);
								
								// Both setters ignore coordinates outside the grid, so an
								// out-of-range tile element has no effect.
								SetTileType(x, y, type);
								SetTileOrientation(x, y, ori);

								Tile tileObj = GetTile(x, y);
								if(tileObj != null)
								{
									// Doors are found among the children of the tile's model,
									// which SetTileType has just instantiated.
									SensorDoor door = tileObj.GetComponentInChildren<SensorDoor>();
									if(door != null)
									{
										sensorDoors.Add(door);
									}
								}
							}
						}
					}
					else if(node.Name == "treasures")
					{
						foreach(XmlNode treasure in node)
						{
							if(treasure.Name == "treasure")
							{
								if(treasure.Attributes["x"] == null || treasure.Attributes["y"] == null)
								{
									print("Treasure node missing data. Skipping.");
									continue;
								}
								
								int x = int.Parse (treasure.Attributes["x"].Value);
								int y = int.Parse (treasure.Attributes["y"].Value);
								// AddTreasure skips a cell that already holds a treasure, so
								// duplicate entries collapse into one.
								AddTreasure(x, y);
							}
						}
					}
					else if(node.Name == "securities")
					{
						foreach(XmlNode sec in node)
						{
							if(sec.Name == "security")
							{
								if(sec.Attributes["x"] == null || sec.Attributes["y"] == null || sec.Attributes["type"] == null)
								{
									print("Security node missing data. Skipping.");
									continue;
								}
								
								int x = int.Parse (sec.Attributes["x"].Value);
								int y = int.Parse (sec.Attributes["y"].Value);
								string type = sec.Attributes["type"].Value;
								
								// Exact, case-sensitive comparison against the class names
								// SaveToXML writes; any other type string creates nothing.
								if(type == "Guard")
								{
									Guard g = AddObstacle (x, y, "guard") as Guard;
									foreach(XmlNode detail in sec)
									{
										if(detail.Name == "patrol" && detail is XmlElement)
										{
											// Each waypoint built by the patrol is pointed back at
											// its guard through waypointOwner.
											g.patrol = new Patrol();
											g.patrol.FromXML((XmlElement)detail, this);
											foreach(Waypoint w in g.patrol.Waypoints)
											{
												w.waypointOwner = g;
											}
										}

										if(detail.Name == "DoorKey" && detail is XmlElement)
										{
											// The key is spawned at the guard and attached to it.
											// Each listed door coordinate that holds a SensorDoor
											// then adds this key to its required list; this lookup
											// only finds doors if the grid was loaded earlier in
											// the document.
											GameObject doorKeyGO = Instantiate(doorKeyPrefab, g.transform.position, Quaternion.identity) as GameObject;
											DoorKey doorKey = doorKeyGO.GetComponent<DoorKey>();
											doorKey.FromXML((XmlElement)detail, this);
											g.AttachDoorKey(doorKey);

											foreach(KeyValuePair<int, int> doorCoord in doorKey.DoorCoordinates)
											{
												Tile t = GetTile(doorCoord.Key, doorCoord.Value);
												if(t != null)
												{
													SensorDoor door = t.GetComponentInChildren<SensorDoor>();
													if(door != null)
													{
														door.AddKeyToRequiredList(doorKey);
													}
												}
											}
										}
									}
								}
								else if(type == "SecurityCamera")
								{
									AddObstacle(x, y, "securitycamera");
								}
								else if(type == "MotionSensor")
								{
									MotionSensor m = AddObstacle(x, y, "motionsensor") as MotionSensor;
									// Iterating with XmlElement casts each child, so every child
									// of a motion sensor node must be an element. Any other node
									// type throws, and the outer catch ends the load.
									foreach(XmlElement point in sec)
									{
										if(point.Name == "startpoint")
										{
											// Orientation names are parsed with Enum.Parse,
											// case-sensitively, and must match the ToString output
											// written on save, for example "North".
											if(!point.HasAttribute("ori"))
											{
												Debug.LogWarning("TiledLevel: Motion sensor missing XML attribute(s).");
											}
											else m.SetStartPointOrientation ((TileOrientation)Enum.Parse(typeof(TileOrientation), point.Attributes["ori"].Value));
										}
										else if (point.Name == "endpoint")
										{
											if(!point.HasAttribute("ori") || !point.HasAttribute("x") || !point.HasAttribute("y"))
											{
												Debug.LogWarning("TiledLevel: Motion sensor missing XML attribute(s).");
											}
											else
											{
												m.SetEndPointOrientation ((TileOrientation)Enum.Parse(typeof(TileOrientation), point.Attributes["ori"].Value));
												// Snaps the sensor's end marker to the saved cell at
												// ground height.
												MoveGameObjectToTile(int.Parse (point.Attributes["x"].Value), int.Parse(point.Attributes["y"].Value), m.EndPointGO);
											}
										}
									}
								}
								else if(type == "PressureSensor")
								{
									PressureSensor p = AddObstacle(x, y, "pressuresensor") as PressureSensor;
									foreach(XmlElement point in sec)
									{
										// Every child element is passed to PressureSensor.FromXML,
										// which decides which children it uses.
										p.FromXML(point, this);
									}
								}
							}
						}
					}
					else if(node.Name == "startzone")
					{
						if(node.Attributes["x"] == null || node.Attributes["y"] == null)
						{
							print("StartZone node missing data. Skipping.");
							// continue skips to the next root child, so a bad startzone leaves the
							// level without a start zone.
							continue;
						}
						
						int x = int.Parse (node.Attributes["x"].Value);
						int y = int.Parse (node.Attributes["y"].Value);
						SetStartZone(x, y);
					}
					else if(node.Name == "endzones")
					{
						foreach(XmlNode endzone in node)
						{
							if(endzone.Name == "endzone")
							{
								if(endzone.Attributes["x"] == null || endzone.Attributes["y"] == null)
								{
									print("EndZone node missing data. Skipping.");
									continue;
								}
								
								int x = int.Parse (endzone.Attributes["x"].Value);
								int y = int.Parse (endzone.Attributes["y"].Value);
								AddEndZone(x, y);
							}
						}
					}
				}
			}
			else
			{
				print("Error: This is not a valid tileset XML document.");
				return;
			}
			
			// Sanity checks; if any of these aren't met, abort!
			if(!isGridFound)
			{
				print ("Warning: The specified level was missing critical data. Aborting.");
				// Only requests the menu scene; execution continues, so the completion event and
				// the hash below still happen.
				Application.LoadLevel("MainMenu");
			}
			
			GameManager.Instance.FireEvent(new GMEvent("LevelLoadCompleted"));

			CalculateLevelHash(xmlDocument);
		}
		catch(Exception e)
		{
			Debug.Log("TiledLevel: CompleteLoadFromXML exception: " + e.Message);
		}
	}

	/// <summary>
	/// Hashes the UTF-8 bytes of the document's OuterXml with MD5 and stores 32 uppercase hex
	/// characters. Any change in attribute order or whitespace changes the hash even when the level
	/// content is the same.
	/// </summary>
	private void CalculateLevelHash(XmlDocument doc)
	{
		try
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] asciiData = System.Text.Encoding.UTF8.GetBytes(doc.OuterXml);
			byte[] hash = md5.ComputeHash(asciiData);

			System.Text.StringBuilder hashString = new System.Text.StringBuilder();
			for(int i=0; i<hash.Length; ++i)
			{
		    	// "X2" gives two uppercase hex digits per byte, so byte 10 becomes "0A" and the 16
		    	// bytes produce 32 characters.
		    	hashString.Append(hash[i].ToString("X2"));
		 	}

		 	levelHash = hashString.ToString();
		 	Debug.Log ("Level hash: " + levelHash);
		}
		catch(Exception e)
		{
			Debug.Log("TiledLevel: CalculateLevelHash exception: " + e.Message);
		}
	}
	
	
	/// <summary>
	/// Handles the two asynchronous steps of loading; the catch keeps an exception from reaching
	/// the caller that fired the event.
	/// </summary>
	public void EventFired(GMEvent e)
	{
		try
		{
			// Compares references, so only the download started by BeginLoadFromURL continues the
			// load.
			if(e.EventType == "xmlDownloadComplete" && e.EventArgs[0] == levelDownloader)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(levelDownloader.text);
				BeginLoadFromXML(doc);
			}
			else if(e.EventType == "TilesetDownloadComplete")
			{
				if(loadWaitingOnTileset != null)
				{
					CompleteLoadFromXML();
				}
				else
				{
					// With no parked load, a finished tileset resets every cell to the tileset's
					// default tile while keeping orientations.
					ReplaceAll();
				}
			}
		}
		catch(Exception f)
		{
			Debug.Log("TiledLevel: EventFired exception: " + f.Message);
		}
	}

	#endregion

	#region GRID AND TILE MANIPULATION
	
	/// <summary>
	/// Builds a new array and keeps old tiles where both sizes overlap. It creates empty Tile
	/// objects named "x_y" at (x, 0, y) elsewhere and destroys old tiles outside the new bounds.
	/// For example, going from 3x3 to 5x2 keeps x&lt;3, y&lt;2, creates the cells with x 3 and 4,
	/// and destroys the old cells with y = 2. New tiles have no model until SetTileType.
	/// </summary>
	public void ResizeLevel(int width, int depth)
	{
		Tile[,] newTiles = new Tile[width, depth];
		Tile[,] oldTiles = tiles;
		int oldWidth = levelWidth;
		int oldDepth = levelDepth;
		tiles = newTiles;
		
		for(int x = 0; x < width; ++x)
		{
			for(int y = 0; y < depth; ++y)
			{
				// On the first resize oldWidth is 0, so the null old array is never read.
				if(x < oldWidth && y < oldDepth)
				{
					tiles[x, y] = oldTiles[x, y];
				}
				else
				{
					
					GameObject tileGO = new GameObject(x + "_" + y);
					tileGO.transform.parent = transform;
					tileGO.transform.position = new Vector3(x, 0, y);
					tiles[x, y] = tileGO.AddComponent<Tile>();
					tiles[x,y].x = x;
					tiles[x,y].y = y;
				}
			}
		}
		
		// Update data
		levelWidth = width;
		levelDepth = depth;
		
		// Destroy outgoing tiles
		for(int x = 0; x < oldWidth; ++x)
		{
			for(int y = 0; y < oldDepth; ++y)
			{
				if(x >= levelWidth || y >= levelDepth)
				{
					Destroy(oldTiles[x,y].gameObject);
				}
			}
		}

		// Create new boundaries
		if(boundaries != null)
		{
			for(int i=0; i<boundaries.Length; ++i)
			{
				if(boundaries[i] != null) Destroy(boundaries[i]);
			}
		}

		// Four walls one unit outside the grid, each 5 units high. For a 4x3 grid the north wall
		// sits at z = 3, centred at x = 4/2 - 0.5 = 1.5 over cells 0 to 3, and is 6 units long so
		// it covers the corners.
		boundaries = new GameObject[4];
		boundaries[0] = new GameObject("Boundary_North");
		boundaries[0].transform.position = new Vector3((levelWidth/2) - 0.5f, 0f, (float)levelDepth);
		BoxCollider collider;
		collider = boundaries[0].AddComponent<BoxCollider>();
		collider.size = new Vector3((float)(levelWidth+2), 5f, 1f);
		
		boundaries[1] = new GameObject("Boundary_East");
		boundaries[1].transform.position = new Vector3((float)levelWidth, 0f, (levelDepth/2) - 0.5f);
		collider = boundaries[1].AddComponent<BoxCollider>();
		collider.size = new Vector3(1f, 5f, (float)(levelDepth+2));
		
		boundaries[2] = new GameObject("Boundary_South");
		boundaries[2].transform.position = new Vector3((levelWidth/2) - 0.5f, 0f, -1f);
		collider = boundaries[2].AddComponent<BoxCollider>();
		collider.size = new Vector3((float)(levelWidth+2), 5f, 1f);
		
		boundaries[3] = new GameObject("Boundary_West");
		boundaries[3].transform.position = new Vector3(-1f, 0f, (levelDepth/2) - 0.5f);
		collider = boundaries[3].AddComponent<BoxCollider>();
		collider.size = new Vector3(1f, 5f, (float)(levelDepth+2));

		// Create floor collider
		if(floorCollider != null) Destroy(floorCollider);

		floorCollider = new GameObject("_FloorCollider");
		// Centred at y = -0.5 with half-height 0.5, so its top face lies at y = 0 where tiles and
		// obstacles stand.
		floorCollider.transform.position = new Vector3((float)levelWidth*0.5f, -0.5f, (float)levelDepth*0.5f);
		BoxCollider floorBox = floorCollider.AddComponent<BoxCollider>();
		floorBox.extents = new Vector3((float)levelWidth, 0.5f, (float)levelDepth);
		
		// Fired after the grid, walls and floor are rebuilt, so listeners see the new size.
		GameManager.Instance.FireEvent(new GMEvent("levelResized"));
	}
	
	/// <summary>
	/// A null typename means the tileset's default tile, which needs a tileset to be loaded.
	/// </summary>
	public void ReplaceAll(string typename)
	{
		if(typename == null)
		{
			typename = tileset.GetDefaultTileName();
		}
		
		for(int x = 0; x < LevelWidth; ++x)
		{
			for(int y = 0; y < LevelDepth; ++y)
			{
				SetTileType(x, y, typename);
			}
		}
	}
	
	public void ReplaceAll()
	{
		ReplaceAll(null);
	}

	#region TILE ROTATION AND SETTING
	
	public void SetTileType(int x, int y, string typeName)
	{
		// Out-of-range coordinates return silently instead of failing.
		if(x < 0 || x >= LevelWidth || y < 0 || y >= LevelDepth) return;
		
		Tile tile = GetTile(x,y);
		SetTileType(tile, typeName);
	}
	
	/// <summary>
	/// Destroys the tile's current model children, with deferred Destroy, and then instantiates the
	/// tileset prefab at the tile's local origin.
	/// </summary>
	public void SetTileType(Tile tile, string typeName)
	{
		// Fetch Prefab and add it.
		
		// Destroy all the children of the thing.
		foreach(Transform child in tile.transform)
		{
			Destroy(child.gameObject);
		}

		try
		{
			GameObject tileModelInstance = Instantiate(LevelTileset.GetTile(typeName)) as GameObject;
			tileModelInstance.transform.parent = tile.transform;
			tileModelInstance.transform.localPosition = Vector3.zero;
			tileModelInstance.transform.localRotation = Quaternion.identity;
			// Set only after a successful instantiate; if the prefab is null, Instantiate throws,
			// the tile is left with no model and tileType keeps its previous value.
			tile.tileType = typeName;
		}
		catch(Exception)
		{
			print ("Warning, trying to instantiate a NULL prefab!");
		}
	}

	/// <summary>
	/// Turns the whole tile, model included, about world y: North 0, West 90, South 180, East 270
	/// degrees. The stored orientation is what SaveToXML writes.
	/// </summary>
	public void SetTileOrientation(Tile tile, TileOrientation ori)
	{
		switch(ori)
		{
			case TileOrientation.North:
			tile.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			break;
			case TileOrientation.West:
			tile.transform.eulerAngles = new Vector3(0f, 90f, 0f);
			break;
			case TileOrientation.South:
			tile.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			break;
			case TileOrientation.East:
			tile.transform.eulerAngles = new Vector3(0f, 270f, 0f);
			break;
		}
		
		tile.tileOrientation = ori;
	}
	
	public void SetTileOrientation(int x, int y, TileOrientation ori)
	{
		if(x < 0 || x >= LevelWidth || y < 0 || y >= LevelDepth) return;
		
		Tile tile = GetTile(x,y);
		SetTileOrientation(tile, ori);
	}
	
	/// <summary>
	/// Case-insensitive match on the four names; any other string, including null, falls back to
	/// North.
	/// </summary>
	public void SetTileOrientation(int x, int y, string oriString)
	{
		TileOrientation ori = TileOrientation.North;
		if(String.Compare("north", oriString, true) == 0)
		{
			ori = TileOrientation.North;
		}
		else if(String.Compare("west", oriString, true) == 0)
		{
			ori = TileOrientation.West;
		}
		else if(String.Compare ("south", oriString, true) == 0)
		{
			ori = TileOrientation.South;
		}
		else if(String.Compare("east", oriString, true) == 0)
		{
			ori = TileOrientation.East;
		}
		
		SetTileOrientation(x, y, ori);
	}

	/// <summary>
	/// Inverse of the mapping in SetTileOrientation. It normalises yaw to 0 up to 360 and picks the
	/// nearest quarter, with boundaries at 45, 135, 225 and 315 degrees. For example -100 % 360 is
	/// -100, plus 360 gives 260, which is East; 330 passes every test and falls through to North.
	/// </summary>
	public static TileOrientation GetTileOrientation(Vector3 eulerAngles)
	{
		float degrees = eulerAngles.y % 360f;
		
		if(degrees < 0) degrees += 360f;
		if(degrees < 45) return TileOrientation.North;
		else if(degrees < 135) return TileOrientation.West;
		else if(degrees < 225) return TileOrientation.South;
		else if(degrees < 315) return TileOrientation.East;
		
		return TileOrientation.North;
	}
	
	/// <summary>
	/// Called only from SaveToXML's in-range loops; GetTile returns null outside the grid.
	/// </summary>
	private string GetTileType(int x, int y)
	{
		return GetTile(x,y).tileType;
	}
	
	private string GetTileOriString(int x, int y)
	{
		return GetTile(x,y).tileOrientation.ToString();
	}
	
	#endregion

	#endregion
	
	#region LEVEL ENTITIES
	#region TREASURE
	
	/// <summary>
	/// A treasure within half a unit of (x, 0.5, y) counts as the same cell, so a second treasure
	/// there returns null. A prefab without a Treasure component is destroyed, and null is
	/// returned.
	/// </summary>
	public Treasure AddTreasure(int x, int y)
	{	
		// Don't add treasures on top of other treasures
		foreach(Treasure t in treasures)
		{
			Vector3 distVector = new Vector3(x, 0.5f, y) - t.transform.position;
			if(distVector.magnitude < 0.5f) return null;
		}
		
		GameObject newTreasureObj = Instantiate(treasurePrefab, new Vector3(x, 0.5f, y), Quaternion.identity) as GameObject;
		Treasure newTreasure = newTreasureObj.GetComponent<Treasure>();
		if(newTreasure != null){
			treasures.Add(newTreasure);
			newTreasureObj.transform.parent = transform;
			return newTreasure;
		}
		else
		{
			Destroy(newTreasureObj);
			return null;
		}
	}
	
	public void RemoveTreasure(int x, int y)
	{
		foreach(Treasure t in treasures)
		{
			Vector3 distVector = new Vector3(x, 0.5f, y) - t.transform.position;
			// Removing inside the foreach is followed by an immediate return, so the enumerator is
			// never advanced after the list changes.
			if(distVector.magnitude < 0.5f){
				Destroy(t.gameObject);
				treasures.Remove(t);
				return;
			}
		}
	}
	
	public bool TreasureOnTile(int x, int y)
	{
		foreach(Treasure t in treasures)
		{
			Vector3 distVector = new Vector3(x, 0.5f, y) - t.transform.position;
			if(distVector.magnitude < 0.5f)
			{
				return true;
			}
		}
		return false;
	}
	
	#endregion

	#region END ZONE
	
	/// <summary>
	/// Same one-per-cell rule as treasures. Unlike treasures, end zones are not parented under the
	/// level.
	/// </summary>
	public void AddEndZone(int x, int y)
	{	
		foreach(EndZone e in endZones)
		{
			Vector3 distVector = new Vector3(x, 0.5f, y) - e.transform.position;
			if(distVector.magnitude < 0.5f) return;
		}
		
		GameObject newEndZoneObj = Instantiate(endZonePrefab, new Vector3(x, 0.5f, y), Quaternion.identity) as GameObject;
		EndZone newEndZone = newEndZoneObj.GetComponent<EndZone>();
		if(newEndZone != null) endZones.Add (newEndZone);
		else Destroy(newEndZoneObj);
	}
	
	public void RemoveEndZone(int x, int y)
	{
		foreach(EndZone e in endZones)
		{
			Vector3 distVector = new Vector3(x, 0.5f, y) - e.transform.position;
			if(distVector.magnitude < 0.5f)
			{
				Destroy(e.gameObject);
				endZones.Remove(e);
				return;
			}
		}
	}
	
	public bool EndZoneOnTile(int x, int y)
	{
		foreach(EndZone e in endZones)
		{
			Vector3 distVector = new Vector3(x, 0.5f, y) - e.transform.position;
			if(distVector.magnitude < 0.5f)
			{
				return true;
			}
		}
		return false;
	}
	
	#endregion

	#region START ZONE
	
	/// <summary>
	/// Replaces any current start zone. If the prefab has no StartZone component, the level is left
	/// without one.
	/// </summary>
	public void SetStartZone(int x, int y)
	{
		if(startZone != null)
		{
			Destroy(startZone.gameObject);
			startZone = null;
		}

		GameObject newStartZoneObj = Instantiate(startZonePrefab, new Vector3(x, 0.5f, y), Quaternion.identity) as GameObject;
		StartZone s = newStartZoneObj.GetComponent<StartZone>();
		if(s != null) startZone = s;
		else Destroy(newStartZoneObj);
	}
	
	#endregion

	#region OBSTACLES
	
	/// <summary>
	/// Spawns the prefab for one of four lowercase keys at ground height and records it in
	/// securities. Callers must pass one of those keys, because any other leaves newObstacleObj
	/// null before GetComponent is called.
	/// </summary>
	public Security AddObstacle(int x, int y, string type)
	{
		GameObject newObstacleObj = null;
		if(type.Equals("guard"))
		{
			 newObstacleObj = Instantiate(guardPrefab, new Vector3(x, 0.0f, y), Quaternion.identity) as GameObject;
		}
		else if(type.Equals("securitycamera"))
		{
			newObstacleObj = Instantiate(securityCameraPrefab, new Vector3(x, 0.0f, y), Quaternion.identity) as GameObject;
		}
		else if(type.Equals ("motionsensor"))
		{
			newObstacleObj = Instantiate(motionSensorPrefab, new Vector3(x, 0.0f, y), Quaternion.identity) as GameObject;
		}
		else if(type.Equals("pressuresensor"))
		{
			newObstacleObj = Instantiate(pressureSensorPrefab, new Vector3(x, 0.0f, y), Quaternion.identity) as GameObject;
		}
		
		Security s = newObstacleObj.GetComponent<Security>();
		if(s == null)
		{
			Destroy(newObstacleObj);
			return null;
		}
		
		securities.Add(s);
		return s;
	}
	
	/// <summary>
	/// Matches by position only: it returns the first security within half a unit of (x, 0, y).
	/// </summary>
	public Security GetObstacle(int x, int y, string type)
	{
		foreach(Security s in securities)
		{
			Vector3 distVector = new Vector3(x, 0.0f, y) - s.transform.position;
			if(distVector.magnitude < 0.5f)
			{
				return s;
			}
		}
		return null;
	}

	public List<IPatrolable> GetPatrolables()
	{
		List<IPatrolable> patrolables = new List<IPatrolable>();
		foreach(Security s in securities)
		{
			// Keeps only the obstacles that implement IPatrolable, in securities order.
			if(s is IPatrolable)
			{
				patrolables.Add((IPatrolable)s);
			}
		}
		
		return patrolables;
	}
	
	/// <summary>
	/// The waypoint is not recorded in any list here, so the caller keeps track of it, for example
	/// through a guard's patrol.
	/// </summary>
	public Waypoint AddWaypoint(int x, int y)
	{
		GameObject newWaypointObj = null;
		newWaypointObj = Instantiate(waypointPrefab, new Vector3(x, 0.0f, y), Quaternion.identity) as GameObject;
		
		Waypoint w = newWaypointObj.AddComponent<Waypoint>();
		w.SetWaypoint(x, y);
		return w;
	}
	
	public void MoveGameObjectToTile(int x, int y, GameObject obj)
	{
		// Places the object on the cell at ground height, the same height AddObstacle uses.
		obj.transform.position = new Vector3(x, 0.0f, y);
	}
	
	public void RemoveObstacle(int x, int y)
	{
		// Removes at most one obstacle, the first one found on the cell.
		foreach(Security s in securities)
		{
			Vector3 distVector = new Vector3(x, 0.0f, y) - s.transform.position;
			if(distVector.magnitude < 0.5f){
				Destroy(s.gameObject);
				securities.Remove(s);
				return;
			}
		}
	}

	public void RemoveGuard(Guard guard)
	{
		// Taking it out of the list first means a later save no longer includes it, even while
		// Destroy is still pending.
		securities.Remove(guard);
		Destroy(guard.gameObject);
	}

	public void RemoveSecurity(Security sec)
	{
		securities.Remove(sec);
		Destroy(sec.gameObject);
	}

	public Security ObstacleOnTile(int x, int y)
	{
		foreach(Security s in securities)
		{
			Vector3 distVector = new Vector3(x, 0.0f, y) - s.transform.position;
			if(distVector.magnitude < 0.5f)
			{
				return s;
			}
		}
		return null;
	}
	
	#endregion

	#endregion
	
	#region TILE GETTER
	
	public bool IsPlayableLevel()
	{
		// A level needs a start zone and at least one end zone to be playable; treasures and
		// obstacles are optional.
		return (startZone != null) && (endZones != null && endZones.Count > 0);
	}
	
	public Tile GetTile(int x, int y)
	{
		// Returns null outside the grid, including before the first ResizeLevel when both sizes
		// are zero.
		if(x < levelWidth && y < levelDepth && x >= 0 && y >= 0)
		{
			return tiles[x, y];
		}
		return null;
	}
	#endregion
}
