// Part of the Unity engine stand-in: the screen, of the size and dpi the setting GAME_SCREEN names
// (default 1024 x 768 at 96 dpi).
namespace UnityEngine
{
	public static class Screen
	{
		static string setting;
		static int w, h;
		static float d;

		/// <summary>Reads a screen in the form 480x320@163 (width x height @ dpi); else 1024 x 768 at 96 dpi.</summary>
		static void Parse(string value, out int width, out int height, out float dpi)
		{
			string[] parts = value.Split('x', '@');
			if (parts.Length != 3 || !int.TryParse(parts[0], out width) || !int.TryParse(parts[1], out height)
				|| !float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dpi)
				|| width <= 0 || height <= 0 || dpi < 0f)
			{
				width = 1024;
				height = 768;
				dpi = 96f;
			}
		}

		// Reads the setting again when it has changed; SetResolution holds until then.
		static void Read()
		{
			string now = Engine.ScreenSetting;
			if (now == setting) return;
			setting = now;
			Parse(now, out w, out h, out d);
		}

		public static int width { get { Read(); return w; } }
		public static int height { get { Read(); return h; } }
		public static float dpi { get { Read(); return d; } }
		public static bool fullScreen;
		public static bool showCursor = true;
		public static bool lockCursor;
		public static int sleepTimeout;
		public static ScreenOrientation orientation = ScreenOrientation.Landscape;

		public static void SetResolution(int w, int h, bool full)
		{
			Read();
			Screen.w = w;
			Screen.h = h;
			fullScreen = full;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
