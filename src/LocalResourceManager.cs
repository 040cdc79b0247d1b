using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

public sealed class LocalResourceManager
{
	// Singleton implementation
	/// <summary>
	/// Instancce of the LocalResourceManager singleton.
	/// </summary>
	private static LocalResourceManager instance = null;
	public static LocalResourceManager Instance
	{
		get
		{
			if(instance == null) instance = new LocalResourceManager();
			
			return instance;
		}
	}
	
	// Constructor
	/// <summary>
	/// Prevents a default instance of the <see cref="LocalResourceManager"/> class from being created.
	/// </summary>
	private LocalResourceManager()
	{
		levelNames = new List<string>();
		levelFiles = new List<string>();
		tilesetNames = new List<string>();
		tilesetLocations = new List<string>();
		
		string folder = Application.dataPath;
		
		// IOS puts dataPath in the app, inside a .app folder
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			folder = Application.dataPath.Substring(0,Application.dataPath.Length-5);
			folder = folder.Substring(0,folder.LastIndexOf('/'));
			folder += "/Documents";
			levelFolderName = "/masterthief_levels";
		}
		
		levelDirectory = folder + levelFolderName;
		
		// Search for the level directory itself
		if(System.IO.Directory.Exists(levelDirectory)) {
			MonoBehaviour.print("Level directory found at: " + levelDirectory);
			levelDirectoryAvailable = true;
		}
		else {
			try {
				DirectoryInfo dir = System.IO.Directory.CreateDirectory(levelDirectory);
				if(dir != null) {
					MonoBehaviour.print("Level directory created at: " + levelDirectory);
					levelDirectoryAvailable = true;
				}
				else {
					MonoBehaviour.print("Unable to locate or create level directory.");
				}
			}
			catch {
				MonoBehaviour.print("Unable to locate or create level directory.");
			}
		}
		
		// Populate level lists with available levels...
		PopulateLevelList();
		PopulateTilesetList();
	}
	
	// Variables

	/// <summary>
	/// Flag to prevent checking if the ldirectory exists repeatedly.
	/// </summary>
	private bool levelDirectoryAvailable;
	
	/// <summary>
	/// Location on file system.
	/// </summary>
	private string levelDirectory;
	
	/// <summary>
	/// The filesystem location of the level folder.
	/// </summary>
	/// <remarks>Different on iPhone.</remarks>
	private string levelFolderName = "/levels";
	
	/// <summary>
	/// List of level names.
	/// </summary>
	/// <remarks>This list and the level files list must always be the same size.</remarks>
	private List<string> levelNames;
	
	/// <summary>
	/// List of level filenames.
	/// </summary>
	/// <remarks>This list and the level names list must always be the same size.</remarks>
	private List<string> levelFiles;
	
	/// <summary>
	/// List of tileset names.
	/// </summary>
	/// <remarks>This list and the tileset location must always be the same size.</remarks>
	private List<string> tilesetNames;
	
	/// <summary>
	/// List of tileset locations.
	/// </summary>
	/// <remarks>This list and the tileset names list must always be the same size.</remarks>
	private List<string> tilesetLocations;
	
	// methods

	/// <summary>
	/// Populates the level list by searching the local level directory.
	/// </summary>
	public void PopulateLevelList()
	{
		// Clear old data
		levelNames.Clear();
		levelFiles.Clear();
		
		// If no level directory available, we cannot search
		if(!levelDirectoryAvailable) return;
		
		string[] names = Directory.GetFiles(levelDirectory);
		for(int i=0;i<names.Length;i++)
		{
			if(System.IO.Path.GetFileName(names[i]).StartsWith(".") || names[i].EndsWith(".meta") || names[i].EndsWith(".backup")) continue;
			string value = names[i];
			int endIdx = Mathf.Max(value.LastIndexOf('\\'),value.LastIndexOf('/'));
			int startIdx = value.LastIndexOf('.');
			if(startIdx <= endIdx) startIdx = value.Length;
			value = value.Substring(endIdx+1, startIdx-endIdx-1);
			
			levelNames.Add(value);
			levelFiles.Add(names[i]);
		}
		
		MonoBehaviour.print("LocalResourceManager discovered " + levelNames.Count + " levels.");
	}
	
	/// <summary>
	/// Populates the tileset list by parsing the tileset list file.
	/// </summary>
	/// <remarks>This list file is hand populated alongside tilesets, the active folder can not be read to poplate the list.</remarks>
	public void PopulateTilesetList()
	{
		try {
			
			// clear old data
			tilesetNames.Clear();
			tilesetLocations.Clear();
			
			// Load the list from a resource, which is always packaged with the app
			TextAsset data = Resources.Load("tilesets/list") as TextAsset;
			
			// Abort if the data wasnt loaded, this would be a serious error
			if(data == null) return;

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(data.text);
			XmlNode rootNode = xmlDoc.DocumentElement;
			
			// Validating the document
			if(rootNode.Name == "localtilesetlist") {
				foreach(XmlNode child in rootNode) {
					if(child.Name == "localtileset") {
						if(child.Attributes["name"] != null && child.Attributes["location"] != null) {
							tilesetNames.Add(child.Attributes["name"].Value);
							tilesetLocations.Add(child.Attributes["location"].Value);
						}
						else {
							Debug.LogWarning("Warning: Tileset missing name or location value.");
						}
					}
				}
			}
			
			MonoBehaviour.print("LocalResourceManager discovered " + tilesetNames.Count + " tilesets.");
		}
		catch(Exception e) {
			Debug.Log("LocalResourceManager: PopulateTilesetList exception: " + e.Message);
		}
	}
	
	// Properties
	
	/// <summary>
	/// Gets the count of available levels.
	/// </summary>
	/// <value>The level count.</value>
	public int LevelCount { get { return levelFiles != null ? levelFiles.Count : 0; } }
	
	/// <summary>
	/// Whether or not the local level saving directory is available at all.
	/// </summary>
	/// <value><c>true</c> if local save available; otherwise, <c>false</c>.</value>
	public bool LocalSaveAvailable { get { return levelDirectoryAvailable; } }
	
	/// <summary>
	/// Gets the name of the level.
	/// </summary>
	/// <returns>The level name.</returns>
	/// <param name="idx">Index of level to return.</param>
	public string GetLevelName(int idx) 
	{
		if(idx < 0 || idx >= levelNames.Count) return null;
		return levelNames[idx];
	}
	
	/// <summary>
	/// Gets the level file.
	/// </summary>
	/// <returns>The level file.</returns>
	/// <param name="idx">Index of level to return.</param>
	public string GetLevelFile(int idx)
	{
		if(idx < 0 || idx >= levelFiles.Count) return null;
		return levelFiles[idx];
	}
	
	/// <summary>
	/// Gets the full save path for an XmlDoument with a given name.
	/// </summary>
	/// <returns>The level save path.</returns>
	/// <param name="name">Name of intended level.</param>
	public string GetFullLevelSavePath(string name)
	{
		return levelDirectory + "/" + name + ".level";
	}
	
	/// <summary>
	/// Saves the level with a given name, overwriting the existing file if it exists and making a backup .backup
	/// </summary>
	public bool SaveLevel(string name, XmlDocument doc)
	{
		if(!levelDirectoryAvailable) {
			MonoBehaviour.print("Warning: No local directory available to save.");
			return false;
		}
		
		string path = GetFullLevelSavePath(name);
	
		try {
			if(File.Exists(path)) {
				File.Copy(path, path + ".backup", true);
			}
			
			// Save
			using(StreamWriter sw = new StreamWriter(path, false, new UTF8Encoding(false))) {
				sw.Write(doc.OuterXml);
			}
			
			return true;
		}
		catch {
			MonoBehaviour.print("Warning: Error accessing or writing to level directory.");
		}
		return false;
	}
	
	/// <summary>
	/// Gets the number of known tilesets.
	/// </summary>
	/// <value>The tileset count.</value>
	public int TilesetCount { get { return tilesetNames != null ? tilesetNames.Count : 0; } }
	
	/// <summary>
	/// Gets the tileset name at the specified idx offset.
	/// </summary>
	/// <param name="idx">Index to return.</param>
	/// <returns>Name of the tileset at the given offset.</returns>
	public string GetTilesetName(int idx)
	{
		if(idx < 0 || idx >= tilesetNames.Count) return null;
		
		return tilesetNames[idx];
	}
	
	/// <summary>
	/// Gets the tileset location at the specified idx offset.
	/// </summary>
	/// <param name="idx">Index to return.</param>
	/// <returns>Location of the tileset at the given offset.</returns>
	public string GetTilesetLocation(int idx)
	{
		if(idx < 0 || idx >= tilesetNames.Count) return null;

		return tilesetLocations[idx];
	}
}
