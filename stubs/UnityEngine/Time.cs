// Part of the Unity engine stand-in: game time. Each frame advances game time by 1/60 s times
// timeScale, and the real-time clock by 1/60 s whatever the time scale.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;
		internal static float levelLoadTime;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		internal static void Advance()
		{
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += Engine.FrameTime;
			frameCount++;
		}

		internal static void ResetClock()
		{
			timeScale = 1f;
			deltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			levelLoadTime = 0f;
		}
	}
}
