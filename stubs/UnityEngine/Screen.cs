// Stand-in for Unity's UnityEngine.Screen, ScreenOrientation and SleepTimeout: a settable screen (default 1024x768 landscape).
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static ScreenOrientation current = ScreenOrientation.LandscapeLeft;

		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 160f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;

		/// <summary>Reads the device's current orientation. Setting a portrait or landscape value turns the
		/// screen as a device does (width and height swap when needed); AutoRotation keeps the current one.</summary>
		public static ScreenOrientation orientation
		{
			get { return current; }
			set
			{
				if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown) return;
				current = value;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if (portrait != (height > width))
				{
					int w = width;
					width = height;
					height = w;
				}
			}
		}
	}
}
