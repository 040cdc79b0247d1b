// Part of the Unity engine stand-in: Resources.Load, from the host's registered prefabs and
// assets first, else from a file under the Resources folder found by its path without extension.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Object found = Engine.LoadRegistered(path) ?? LoadFile(path, systemTypeInstance);
			return found != null && systemTypeInstance.IsInstanceOfType(found) ? found : null;
		}

		static Object LoadFile(string path, Type type)
		{
			string key = path + "|" + type.Name;
			Object cached;
			if (loaded.TryGetValue(key, out cached) && cached) return cached;
			string dir = Path.Combine(Engine.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string stem = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir, stem + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != stem) continue;
				Object asset = FromFile(file);
				if (asset == null || !type.IsInstanceOfType(asset)) continue;
				asset.name = stem;
				loaded[key] = asset;
				return asset;
			}
			return null;
		}

		static Object FromFile(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".xml": case ".txt": case ".level": case ".bytes": case ".csv": case ".json":
					return new TextAsset(File.ReadAllBytes(file));
				case ".png": case ".jpg":
					Texture2D tex = new Texture2D(2, 2);
					tex.LoadImage(File.ReadAllBytes(file));
					return tex;
				case ".wav": case ".ogg": case ".mp3":
					return AudioClip.FromFile(file);
				// Material, skin and font files are not parsed here: each gives an empty object of
				// its type, whereas Unity loads the asset's saved contents.
				case ".mat":
					return new Material((Shader)null);
				case ".guiskin":
					return ScriptableObject.CreateInstance<GUISkin>();
				case ".fontsettings": case ".ttf":
					return new Font();
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(Engine.ResourcesFolder, path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir))
				{
					Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/'));
					if (o != null) list.Add(o);
				}
			return list.ToArray();
		}

		/// <summary>
		/// Does nothing in this stub and returns no AsyncOperation, whereas Unity unloads assets
		/// that nothing references; files cached in loaded stay held.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
