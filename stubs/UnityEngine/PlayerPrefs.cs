// Part of the Unity engine stand-in: PlayerPrefs kept in one file in the data folder, written on
// Save and when the game quits.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.xml"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) values = Read();
				return values;
			}
		}

		/// <summary>
		/// Unity keeps prefs in a platform store such as the Windows registry, while this stub
		/// keeps them in one XML file, where each element's name (int, float or anything else for
		/// string) sets the type its text is parsed back to.
		/// </summary>
		static Dictionary<string, object> Read()
		{
			Dictionary<string, object> read = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return read;
			XmlDocument doc = new XmlDocument();
			doc.Load(FilePath);
			foreach (XmlElement e in doc.DocumentElement.ChildNodes)
			{
				string key = e.GetAttribute("key"), value = e.InnerText;
				if (e.Name == "int") read[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (e.Name == "float") read[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else read[key] = value;
			}
			return read;
		}

		/// <summary>Forgets what is held in memory so that the file is read again.</summary>
		internal static void Reload() { values = null; }

		public static void Save()
		{
			if (values == null) return;
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("prefs");
			doc.AppendChild(root);
			foreach (KeyValuePair<string, object> pair in values)
			{
				string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				XmlElement e = doc.CreateElement(kind);
				e.SetAttribute("key", pair.Key);
				e.InnerText = string.Format(CultureInfo.InvariantCulture, "{0}", pair.Value);
				root.AppendChild(e);
			}
			doc.Save(FilePath);
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
	}
}
