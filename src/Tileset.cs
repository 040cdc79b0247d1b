using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A class that maintains a library of dungeon prefabs.
/// 
/// The class offers facilities to load the tiles from an XML definition.
/// </summary>
public class Tileset : MonoBehaviour, IGMEventListener {
	//** Downloading Definitions **//
	struct TileData {
		public string name;
		public string asset;
		/// <summary>
		/// Connection letters from the XML, stored sorted by CanonicalDirection, so "NE" is kept as
		/// "EN".
		/// </summary>
		public string dirs;
		public int order;
	}
	/// <summary>
	/// Drives Update, where only DownloadingList and DownloadingTiles do any work; isDownloading
	/// reports exactly those two states.
	/// </summary>
	private TilesetDownloadState state;
	
	//** Tileset Definitions **//
	private Dictionary<string, GameObject>                            tiles;
	private Dictionary<string, Texture>                               thumbnails;
	/// <summary>
	/// Tile names in XML order; GetTile(int) and GetThumbnail(int) use their id as an index into
	/// this list.
	/// </summary>
	private List<string>                                              tileTypes;
	/// <summary>
	/// Maps a sorted connection string to a tile name and the orientation that tile needs to show
	/// those connections, filled for all four rotations of each tile type.
	/// </summary>
	private Dictionary<string, KeyValuePair<string, TileOrientation>> requiredDirectionsToTileAndOrientation;
	private Queue<TileData>                                           tileDownloadQueue;
	/// <summary>
	/// The tile now loading; EventFired checks finished downloads against its asset and files
	/// results under its name.
	/// </summary>
	private TileData                                                  tileDownloadCurrent;
	/// <summary>
	/// Update takes the next tile from the queue only once both downloader fields are null, so
	/// these fields mark the current tile as busy.
	/// </summary>
	private Downloader                                                tileDownloader;
	private Downloader                                                textureDownloader;
	private Texture2D                                                 defaultThumbnail;
	
	
	//** List Definition Definitions **//
	private WWW            listDownloader;
	private XmlDocument    tilesetXml;
	
	
	//** Thumbnailing Helpers **//
	private bool           generateThumbnails = true;
	/// <summary>
	/// Letters in clockwise order; one orientation step moves each letter one place along, wrapping
	/// from W back to N.
	/// </summary>
	private string         charOrder = "NESW";
	private GUIStyle       centeredLabelStyle;
	
	public TilesetDownloadState State { get { return state; } }
	public int TileCount { get { return tiles != null ? tiles.Count : 0; } }
	
	public bool GenerateThumbnails {
		get {
			return generateThumbnails;
		}
		set {
			generateThumbnails = value;
		}
	}
	
	// Use this for initialization
	void Awake () {
		// set up internal variables
		tiles                              = new Dictionary<string, GameObject>();
		thumbnails                         = new Dictionary<string, Texture>();
		tileTypes                          = new List<string>();
		requiredDirectionsToTileAndOrientation = new Dictionary<string, KeyValuePair<string,TileOrientation>>();
		tileDownloadQueue                  = new Queue<TileData>();
		// Placeholder thumbnail for downloaded tiles until a generated one arrives.
		defaultThumbnail = Resources.Load("GUI/defaultThumbnail") as Texture2D;
		// Registration lets EventFired receive download and thumbnail events; OnDestroy removes it
		// again.
		GameManager.Instance.RegisterIGMEventListener(this);
			
	}
	
	void OnDestroy() {
		GameManager.DeregisterIGMEventListener(this);	
	}
	
	// Update is called once per frame
	void Update () {
		try {
		if (state == TilesetDownloadState.DownloadingList ) {
			if (listDownloader == null) {
				print("Error: Tileset downloader attempting to download XML without a downloader?");
				state = TilesetDownloadState.Error;
				gameObject.SetActiveRecursively(false);
				return;
			}
			if (listDownloader.isDone) {
				// An Error until the list is read: a list that does not parse leaves it so.
				state = TilesetDownloadState.Error;
				tilesetXml = new XmlDocument();
				tilesetXml.LoadXml(listDownloader.text);
				state = TilesetDownloadState.DownloadingTiles;
				DownloadTiles();
			}
		} else if (state == TilesetDownloadState.DownloadingTiles ) {
			// With nothing in flight and the queue empty the tileset is finished; an XML with no
			// valid tiletype nodes reaches this on its first frame.
			if (tileDownloader == null && textureDownloader == null) { // have finished both downloaders
				if (tileDownloadQueue.Count <= 0) {
						state = TilesetDownloadState.DownloadComplete;
						GameManager.Instance.FireEvent(new GMEvent("TilesetDownloadComplete", this));
				} else {
					tileDownloadCurrent = tileDownloadQueue.Dequeue();
					
					// An http(s) asset is fetched as an asset bundle with a platform suffix;
					// anything else is a Resources path with "_tile" appended, so asset "floor"
					// loads "floor_tile".
					if (tileDownloadCurrent.asset.StartsWith("http://") || tileDownloadCurrent.asset.StartsWith("https://")) {
						tileDownloader     = gameObject.AddComponent<Downloader>();
						tileDownloader.StartDownload(PlatformSpecificURL(tileDownloadCurrent.asset));
					} else {
						if (!tiles.ContainsKey(tileDownloadCurrent.name)) {
							GameObject tilePrefab = Resources.Load(tileDownloadCurrent.asset + "_tile") as GameObject;
							if (tilePrefab == null) {
								Debug.LogError("Tileset: Attempting to load invalid local resource [tile, " + tileDownloadCurrent.asset + "].");
							}
							
							// The tile is stored even when the load returned null, so its name
							// still takes a slot.
							tiles.Add(tileDownloadCurrent.name, tilePrefab);
							GameManager.Instance.FireEvent(new GMEvent("TileLoaded"));
							
							// Local tiles get no placeholder thumbnail; theirs stays absent until
							// a generator reports one, and no generator starts without an active
							// level editor.
							if (GenerateThumbnails && GameManager.Instance.ActiveLevelEditor != null) {
								BeginThumbnailGeneration(tilePrefab, tileDownloadCurrent.name);
							}
						} else {
							Debug.LogWarning("Tileset: Redundantly adding a tile?");
						}
					}
				}
			}
		}
		}
		catch (System.Exception e){
			// Any exception, including a list that fails to parse, is only logged; the next frame
			// carries on from whatever state was last set.
			Debug.Log("Tileset: Update exception: "+e.Message);
		}
	}
	/// <summary>
	/// Watch out for resource loads and initializations
	/// </summary>
	/// <param name="e">
	/// EventArgs: 0 - Sender.
	/// </param>
	public void EventFired(GMEvent e) {
		// Downloaders are matched by reference, so an event from one already replaced or destroyed
		// matches neither branch and is ignored.
		if (e.EventType == "xmlDownloadComplete"){
			if (e.EventArgs[0] == tileDownloader) {
				Downloader d = e.EventArgs[0] as Downloader;
				// Compared with the same suffixed URL the download started with, so asset "x" on a
				// PC build expects "x.PC".
				if (d.downloadUrl != PlatformSpecificURL(tileDownloadCurrent.asset))  {
					Debug.LogWarning("Tileset: Downloading the wrong thing?");
					return;
				}
				// Dropping and nulling both downloaders lets Update move on to the next queued
				// tile, leaving this tile out of the set.
				if (d.assetBundle == null || d.assetBundle.mainAsset == null) {
					Debug.LogWarning("Tileset: Download does not contain an Asset Bundle. Aborting.");
					Destroy (tileDownloader);
					if (textureDownloader != null)
						Destroy(textureDownloader);
					if (thumbnails.ContainsKey(tileDownloadCurrent.name))
						thumbnails.Remove(tileDownloadCurrent.name);
					tileDownloader=null;
					textureDownloader=null;
					return;
				}
				if (!tiles.ContainsKey (tileDownloadCurrent.name)) {
					GameObject tilePrefab = d.assetBundle.mainAsset as GameObject;
					tiles.Add(tileDownloadCurrent.name, tilePrefab);
					// Placeholder until the ThumbnailGenerated event for this name overwrites it.
					thumbnails.Add(tileDownloadCurrent.name, defaultThumbnail);
					if (GenerateThumbnails) {
						BeginThumbnailGeneration(tilePrefab, tileDownloadCurrent.name);
					}
				} else {
					Debug.LogWarning("Tileset: Redundantly adding a tile?");
				}
				Destroy(tileDownloader);
				tileDownloader=null;
				GameManager.Instance.FireEvent(new GMEvent("TileLoaded"));
			} else if (e.EventArgs[0] == textureDownloader) {
				Downloader d = e.EventArgs[0] as Downloader;
				// Texture URLs carry ".png" and no platform suffix.
				if (d.downloadUrl != (tileDownloadCurrent.asset + ".png"))  {
					print ("Warning: Downloading the wrong thing?");
					return;
				}
				if (d.texture == null) {
					print ("Warning: Download does not contain a Texture. Aborting.");
					Destroy (textureDownloader);
					if (tileDownloader != null)
						Destroy(tileDownloader);
					// A tile whose texture fails is removed again, so tile and thumbnail stand or
					// fall together.
					if (tiles.ContainsKey(tileDownloadCurrent.name))
						tiles.Remove(tileDownloadCurrent.name);
					textureDownloader=null;
					tileDownloader=null;
					return;
				}
				
				if (!thumbnails.ContainsKey(tileDownloadCurrent.name)) {
					thumbnails.Add(tileDownloadCurrent.name, d.texture);
				} else {
					print ("Warning: Redundantly adding a thumbnail?");
				}
				Destroy(textureDownloader);
				textureDownloader = null;
			}
		} else if (e.EventType == "ThumbnailGenerated") {
			if (e.EventArgs.Length == 1 && e.EventArgs[0].GetType() == typeof(ThumbnailGenerator)) {
				ThumbnailGenerator t = (ThumbnailGenerator)e.EventArgs[0];
				// Indexer assignment overwrites a placeholder, or adds the first entry for a local
				// tile.
				thumbnails[t.associatedDownload] = t.thumbnail;
				// Destroying the generator's object also removes the tile copy that was
				// instantiated for rendering.
				Destroy(t.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Instantiates a copy of the prefab on the ThumbnailGenerator layer with a ThumbnailGenerator
	/// attached; its result comes back later as a ThumbnailGenerated event carrying
	/// associatedDownload.
	/// </summary>
	private void BeginThumbnailGeneration(GameObject tilePrefab, string associatedDownload) {
		GameObject tileObj = Object.Instantiate(tilePrefab) as GameObject;
		tileObj.name = "ThumbnailGenerator_Tile";
		tileObj.layer = LayerMask.NameToLayer("ThumbnailGenerator");
		// Copies are spaced 5 units apart on x by the current thumbnail count, so with two
		// thumbnails stored the copy sits at x = 10.
		tileObj.transform.position = new Vector3(thumbnails.Count * 5, 0, 0);
		
		ThumbnailGenerator tileTG = tileObj.AddComponent<ThumbnailGenerator>();
		tileTG.associatedDownload = associatedDownload;
		tileTG.worldSpaceCameraOffset = new Vector3(-0.8f, 5.0f, -0.8f);
		tileTG.viewTargetOffset = new Vector3(0, 2, 0);
	}
	
	/// <summary>
	/// Loads the tileset.
	/// </summary>
	/// <param name='location'>
	/// Location of the XML file for the tileset.
	/// </param>
	public void LoadTileset(string location) {
		// Listeners hear the clear before any tile or thumbnail object is destroyed.
		GameManager.Instance.FireEvent(new GMEvent("TilesetCleared"));
		if (listDownloader != null) {
			listDownloader = null;
		}
		if (tileDownloader != null)
			Destroy(tileDownloader);
		tileDownloader = null;
		tileTypes.Clear();
		requiredDirectionsToTileAndOrientation.Clear();
		tileDownloadQueue.Clear();
		// Destroys the stored prefab and texture objects themselves, not just the references to
		// them.
		foreach (KeyValuePair<string, GameObject> kvp in tiles) {
			Object.Destroy(kvp.Value);
		}
		tiles.Clear();
		foreach (KeyValuePair<string, Texture> kvp in thumbnails) {
			Object.Destroy(kvp.Value);
		}
		thumbnails.Clear();
		// A URL is downloaded over several frames and parsed in Update; a Resources path is parsed
		// at once.
		if (location.StartsWith("http://") || location.StartsWith("https://")) {
			listDownloader = new WWW(location);
			state = TilesetDownloadState.DownloadingList;
		} else {
			TextAsset tilesetDefinition = Resources.Load(location) as TextAsset;
			if (tilesetDefinition == null) {
				Debug.Log("Warning: Attempted to load from invalid location: " + location);
				// An unknown local path abandons the load and switches to the MainMenu scene.
				Application.LoadLevel("MainMenu");
				return;
			}
			tilesetXml = new XmlDocument();
			tilesetXml.LoadXml(tilesetDefinition.text);
			DownloadTiles();
			state = TilesetDownloadState.DownloadingTiles;
		}
	}
	
	/// <summary>
	/// Downloads the tiles from a parsed XML definition.
	/// </summary>
	private void DownloadTiles() {
		string name = "Unnamed";
		string author = "No author";
		
		// preliminary data
		XmlNode root = tilesetXml.DocumentElement;
		// A root other than tileset queues nothing and fires no TileDownloadsStarted, so Update
		// reports completion with an empty set.
		if (root.Name == "tileset") {
			foreach(XmlNode child in root) {
				if (child.Name == "name") {
					name    = child.Attributes["string"].Value;
				} else if (child.Name == "author") {
					author  = child.Attributes["string"].Value;
				} else if (child.Name == "tiletype") {
					//Tile Name, Prefab, Connections, Collider Positions
					bool success=true;
					if (child.Attributes["name"]   == null) success=false;
					if (child.Attributes["asset"]   == null) success=false;
					if (child.Attributes["order"]  == null) success=false;
					if (child.Attributes["connections"] == null) success=false;
					// Nodes missing any of name, asset, order or connections are skipped.
					if (!success) {
						print ("Warning: Incomplete node found in Tileset XML.");
					} else {
						//empty=empty
						//straight=left,right
						//corner=left,down
						//tri=left
						//Assume North, always.
						TileData t = new TileData();
						t.asset = child.Attributes["asset"].Value;
						t.name  = child.Attributes["name"].Value;
						t.dirs  = child.Attributes["connections"].Value;
						t.dirs  = CanonicalDirection(t.dirs);
						
						// Records rotations 0 to 3; a later tile type with the same rotated key
						// replaces an earlier one, and "ENSW" keeps orientation 3 because every
						// rotation gives the same key.
						for (int i = 0; i < 4; i++) {
							requiredDirectionsToTileAndOrientation[RotatedDirection(t.dirs, (TileOrientation)i)] =
							new KeyValuePair<string, TileOrientation>(t.name, (TileOrientation)i);
						}
						tileTypes.Add(t.name);
						tileDownloadQueue.Enqueue (t);
					}
				}
			}
		} else {
			print ("Error: This is not a valid tileset XML document.");
			return; 
		}
		// The event carries the number of tile types found.
		GameManager.Instance.FireEvent(new GMEvent("TileDownloadsStarted", tileTypes.Count));
	}
	
	/// <summary>
	/// Sorting the letters makes the key independent of order, so "SN" and "NS" both become "NS".
	/// </summary>
	string CanonicalDirection(string dirs) {
		char[] chars = dirs.ToCharArray();
		System.Array.Sort(chars);
		return new string(chars);
	}
	
	/// <summary>
	/// Shifts each letter by the orientation value through charOrder, then re-sorts; "EN" with
	/// orientation 1 maps E to S and N to E, giving "SE" and then "ES". Letters must be N, E, S or
	/// W.
	/// </summary>
	string RotatedDirection(string dirs, TileOrientation ori) {
		int i = (int)ori;
		string newDirs = string.Empty; 
		foreach(char c in dirs.ToCharArray()) {
			newDirs += charOrder[(charOrder.IndexOf(c) + i) % 4];
		}
		return CanonicalDirection(newDirs);
	}
	
	/// <summary>
	/// Finds the tile and rotation for connection letters given in any order; returns null with
	/// North when no tile type covers them.
	/// </summary>
	public string GetTileByDirectionsNeeded(string dirs, out TileOrientation t) {
		string needle = CanonicalDirection(dirs);	
		if (requiredDirectionsToTileAndOrientation.ContainsKey(needle)) {
			KeyValuePair<string, TileOrientation> foundIt = requiredDirectionsToTileAndOrientation[needle];
			t = foundIt.Value;
			return foundIt.Key;
		}
		t = TileOrientation.North;
		return null;
	}

	public GameObject GetTile(int id) {
		// The bound uses the count of loaded tiles, while the index goes into tileTypes in XML
		// order.
		if (tiles == null || id < 0 || id >= tiles.Count) {
			return null;
		} else {
			return tiles[tileTypes[id]];
		}
	}
	
	public GameObject GetTile(string type) {
		if (tiles.ContainsKey(type)) {
			return tiles[type];
		} else {
			return null;	
		}
	}
	
	public Texture GetThumbnail(int id) {
		if (thumbnails == null || id < 0 || id >= thumbnails.Count) {
			return null;
		} else {
			return GetThumbnail(tileTypes[id]);
		}
	}
	
	public Texture GetThumbnail(string type) {
		if (thumbnails.ContainsKey(type)) {
			return thumbnails[type];
		} else {
			return null;
		}
	}
	
	public int GetThumbnailCount() {
		return thumbnails.Count;
	}
	
	public GameObject GetDefaultTile() {
		print ("TODO: Implement Tileset.GetDefaultTile() properly.");
		if (tiles == null) {
			return null;
		} else {
			// Prefers a tile named Floor, then floor, otherwise whichever tile the dictionary
			// enumerates first, and null when there are none.
			if (tiles.ContainsKey("Floor")) {
				return tiles["Floor"];
			} else if (tiles.ContainsKey("floor")) {
				return tiles["floor"];
			} else {
				GameObject obj = null;
				if (tiles.Count > 0) {
					foreach (GameObject o in tiles.Values) {
						return o;
					}
				}
				return obj;
			}
		}
	}
	
	public string GetDefaultTileName() {
		return GetTileTypeName(GetDefaultTile());
	}
	
	/// <summary>
	/// Reverse lookup by a linear scan; an unknown or null tile gives "Invalid".
	/// </summary>
	public string GetTileTypeName(GameObject tile) {
		foreach (KeyValuePair<string, GameObject> kvp in tiles) {
			if (kvp.Value == tile) {
				return kvp.Key;
			}
		}
		
		return "Invalid";
	}
	
	/// <summary>
	/// Asset bundle URLs get ".iOS" on iPhone players and ".PC" on every other platform.
	/// </summary>
	private string PlatformSpecificURL(string url) {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return url + ".iOS";
		} else {
			return url + ".PC";
		}

	}
	
	public bool isDownloading() {
		return state == TilesetDownloadState.DownloadingTiles || state == TilesetDownloadState.DownloadingList;	
	}
	
	
}
