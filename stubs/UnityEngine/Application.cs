// Part of the Unity engine stand-in: Application, with LoadLevel through the host's scene registry.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;
		public static bool runInBackground;

		/// <summary>The addresses OpenURL was asked to open, newest last.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static RuntimePlatform platform { get { return Engine.Platform; } }

		public static bool isEditor
		{
			get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; }
		}

		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
		public static bool isLoadingLevel { get { return false; } }
		public static string loadedLevelName { get { return Engine.LoadedScene; } }

		public static int loadedLevel
		{
			get { return new List<string>(Engine.SceneNames).IndexOf(Engine.LoadedScene); }
		}

		public static int levelCount { get { return new List<string>(Engine.SceneNames).Count; } }

		/// <summary>The data folder; on iPhone the "Data" folder of an app bundle inside it, as on the
		/// device, so that the app's "Documents" beside the bundle is the data folder's.</summary>
		public static string dataPath
		{
			get { return Engine.Platform == RuntimePlatform.IPhonePlayer ? Engine.DataFolder + "/Game.app/Data" : Engine.DataFolder; }
		}
		public static string persistentDataPath { get { return Engine.DataFolder; } }
		public static string temporaryCachePath { get { return Engine.DataFolder; } }
		public static string streamingAssetsPath { get { return Engine.DataFolder; } }

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		public static void LoadLevel(int index)
		{
			List<string> names = new List<string>(Engine.SceneNames);
			if (index >= 0 && index < names.Count) Engine.RequestScene(names[index]);
		}

		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			System.Console.Out.WriteLine("OpenURL: " + url);
		}

		/// <summary>Writes a blank picture of the screen's size: the stand-in renders nothing.</summary>
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Engine.DataFolder, filename);
			Texture2D blank = new Texture2D(Screen.width, Screen.height);
			File.WriteAllBytes(path, blank.EncodeToPNG());
		}

		public static void Quit() { Engine.Quit(); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11,
		NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
