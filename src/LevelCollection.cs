/*
 * Describes level packs and their levels as classes mapped to XML by XmlSerializer, and loads such
 * a collection from a text asset in Resources. LevelCollection holds the Packs array, each LCPack
 * holds its own Levels array, and each LCLevel carries image and data path strings and a hash
 * string. Loading deserializes the whole text in one pass and returns null on any error or when a
 * non-local source is asked for. A private helper builds two sample packs in code and writes them
 * to LevelCollection.xml under the data folder, giving a file in the same format.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

// This class represents a collection of packs and levels.
public class LevelCollection {

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to create instances while
	/// deserializing.
	/// </summary>
	public LevelCollection() {
		
	}
	
	/// <summary>
	/// Serialized as a Packs element holding one Pack element per entry.
	/// </summary>
	[XmlArray("Packs"),XmlArrayItem("Pack")]
	public LCPack[] Packs {get;set;}
	
	/// <summary>
	/// relativePath is a Resources path, given without extension as Resources.Load expects; passing
	/// false for isLocalResource always logs an error and returns null.
	/// </summary>
	public static LevelCollection LoadCollectionDataFromFile(string relativePath, bool isLocalResource) {
		
		//load from local resource
		if(isLocalResource) {
			try {
				XmlSerializer serializer = new XmlSerializer(typeof(LevelCollection));
				// When no TextAsset exists at the path the cast yields null, reading its text
				// throws, and the catch turns that into a null return.
				TextAsset textAsset = Resources.Load(relativePath, typeof(TextAsset)) as TextAsset;
				
				StringReader reader = new StringReader(textAsset.text);
				return serializer.Deserialize(reader) as LevelCollection;
			} catch(System.Exception e) {
				// Logged as an ordinary message rather than an error, so callers must check the
				// result for null.
				Debug.Log("LevelCollection: Error while loading level collection from file. Message: " + e.Message);
				return null;
			}
		}
		//load from remote resource
		else {
			Debug.LogError("LevelCollection: Loading from file not yet implemented.");
		}
		return null;
	}
	
	/*****************************TEST DATA*****************************************/
	private void CreateTestLevelCollectionFile() {
		
		Debug.Log("LevelCollection.LevelCollection: Creating a test collection file.");
		
		Packs = new LCPack[2];
		Packs[0] = new LCPack();
		Packs[0].Id = 0;
		Packs[0].Name = "Starter Pack";
		Packs[0].Description = "These are the levels which come with Master Thief.";
		Packs[0].Image = "pack1";
		Packs[0].Levels = new LCLevel[5];
		
		Packs[0].Levels[0] = new LCLevel();
		Packs[0].Levels[0].Id = 0;
		Packs[0].Levels[0].Name = "Lobby";
		Packs[0].Levels[0].Description = "Lobby description";
		Packs[0].Levels[0].ImagePath = "p0l0_image";
		Packs[0].Levels[0].DataPath = "p0l0_data";
		Packs[0].Levels[0].Hash = "0000000000000000000000000000000";
		
		Packs[0].Levels[1] = new LCLevel();
		Packs[0].Levels[1].Id = 1;
		Packs[0].Levels[1].Name = "Offices";
		Packs[0].Levels[1].Description = "Offices description";
		Packs[0].Levels[1].ImagePath = "p0l1_image";
		Packs[0].Levels[1].DataPath = "p0l1_data";
		Packs[0].Levels[1].Hash = "0000000000000000000000000000000";
		
		Packs[0].Levels[2] = new LCLevel();
		Packs[0].Levels[2].Id = 2;
		Packs[0].Levels[2].Name = "Lab";
		Packs[0].Levels[2].Description = "Lab description";
		Packs[0].Levels[2].ImagePath = "p0l2_image";
		Packs[0].Levels[2].DataPath = "p0l2_data";
		Packs[0].Levels[2].Hash = "0000000000000000000000000000000";

		Packs[0].Levels[3] = new LCLevel();
		Packs[0].Levels[3].Id = 3;
		Packs[0].Levels[3].Name = "Containment";
		Packs[0].Levels[3].Description = "Containment description";
		Packs[0].Levels[3].ImagePath = "p0l3_image";
		Packs[0].Levels[3].DataPath = "p0l3_data";
		Packs[0].Levels[3].Hash = "0000000000000000000000000000000";

		Packs[0].Levels[4] = new LCLevel();
		Packs[0].Levels[4].Id = 4;
		Packs[0].Levels[4].Name = "Cubicles";
		Packs[0].Levels[4].Description = "Cubicles description";
		Packs[0].Levels[4].ImagePath = "p0l4_image";
		Packs[0].Levels[4].DataPath = "p0l4_data";
		Packs[0].Levels[4].Hash = "0000000000000000000000000000000";
		
		Packs[1] = new LCPack();
		Packs[1].Id = 1;
		Packs[1].Name = "Starter Pack";
		Packs[1].Description = "These are the levels which come with Master Thief.";
		Packs[1].Image = "pack1";
		Packs[1].Levels = new LCLevel[5];
		
		Packs[1].Levels[0] = new LCLevel();
		Packs[1].Levels[0].Id = 0;
		Packs[1].Levels[0].Name = "P1L0";
		Packs[1].Levels[0].Description = "Lobby description";
		Packs[1].Levels[0].ImagePath = "p1l0_image";
		Packs[1].Levels[0].DataPath = "p1l0_data";
		Packs[1].Levels[0].Hash = "0000000000000000000000000000000";
		
		Packs[1].Levels[1] = new LCLevel();
		Packs[1].Levels[1].Id = 1;
		Packs[1].Levels[1].Name = "P1L1";
		Packs[1].Levels[1].Description = "Offices description";
		Packs[1].Levels[1].ImagePath = "p1l1_image";
		Packs[1].Levels[1].DataPath = "p1l1_data";
		Packs[1].Levels[1].Hash = "0000000000000000000000000000000";
		
		Packs[1].Levels[2] = new LCLevel();
		Packs[1].Levels[2].Id = 2;
		Packs[1].Levels[2].Name = "P1L2";
		Packs[1].Levels[2].Description = "Lab description";
		Packs[1].Levels[2].ImagePath = "p1l2_image";
		Packs[1].Levels[2].DataPath = "p1l2_data";
		Packs[1].Levels[2].Hash = "0000000000000000000000000000000";

		Packs[1].Levels[3] = new LCLevel();
		Packs[1].Levels[3].Id = 3;
		Packs[1].Levels[3].Name = "P1L3";
		Packs[1].Levels[3].Description = "Containment description";
		Packs[1].Levels[3].ImagePath = "p1l3_image";
		Packs[1].Levels[3].DataPath = "p1l3_data";
		Packs[1].Levels[3].Hash = "0000000000000000000000000000000";

		Packs[1].Levels[4] = new LCLevel();
		Packs[1].Levels[4].Id = 4;
		Packs[1].Levels[4].Name = "P1L4";
		Packs[1].Levels[4].Description = "Cubicles description";
		Packs[1].Levels[4].ImagePath = "p1l4_image";
		Packs[1].Levels[4].DataPath = "p1l4_data";
		Packs[1].Levels[4].Hash = "0000000000000000000000000000000";
		
		var serializer = new XmlSerializer(typeof(LevelCollection));
		var path = Application.dataPath + "/LevelCollection.xml";
		Debug.Log(path);
		// Application.dataPath is the project's Assets folder when run in the editor.
		TextWriter writer = new StreamWriter(path);
		serializer.Serialize(writer, this);
		writer.Close();
	}
}

/// <summary>
/// One pack with id, name, description, image and purchase fields plus its levels, each bound to
/// the element name given in its attribute.
/// </summary>
public class LCPack {
	[XmlElement("id")]
	public int Id {get; set;}
	
	[XmlElement("name")]
	public string Name {get; set;}
	
	[XmlElement("description")]
	public string Description {get; set;}
	
	[XmlElement("image")]
	public string Image {get; set;}
	
	[XmlElement("purchaseid")]
	public string PurchaseId {get; set;}
	
	/// <summary>
	/// Levels nest as a Levels element with one Level element per entry.
	/// </summary>
	[XmlArray("Levels"),XmlArrayItem("Level")]
	public LCLevel[] Levels {get; set;}
}

/// <summary>
/// One level; image and data hold path strings rather than loaded assets, and the hash is kept as
/// text.
/// </summary>
public class LCLevel {
	[XmlElement("id")]
	public int Id {get; set;}
	
	[XmlElement("name")]
	public string Name {get; set;}
	
	[XmlElement("description")]
	public string Description {get; set;}
	
	[XmlElement("image")]
	public string ImagePath {get; set;}
	
	[XmlElement("data")]
	public string DataPath {get; set;}
	
	[XmlElement("hash")]
	public string Hash {get; set;}
}
