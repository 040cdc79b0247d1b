// Part of the Unity engine stand-in: a fixed 1024 x 768 screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 96f;
		public static bool fullScreen;
		public static bool showCursor = true;
		public static bool lockCursor;
		public static int sleepTimeout;
		public static ScreenOrientation orientation = ScreenOrientation.Landscape;

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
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
