// Stand-in for Unity's UnityEngine.Time: the frame loop's clock (advanced by FrameLoop.Step).
namespace UnityEngine
{
	public static class Time
	{
		internal static double now, real; // scaled game time, unscaled loop time

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }

		internal static void Reset()
		{
			now = real = 0;
			deltaTime = unscaledDeltaTime = fixedTime = 0f;
			timeScale = 1f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
