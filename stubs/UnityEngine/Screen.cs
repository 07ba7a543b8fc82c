// Stand-in for Unity's UnityEngine.Screen, ScreenOrientation and SleepTimeout: a settable screen (default 1024x768 landscape, rotating with
// the device, which the player turns).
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
		static ScreenOrientation current = ScreenOrientation.LandscapeLeft, device = ScreenOrientation.LandscapeLeft;
		static bool autoRotation = true;

		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 160f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;

		/// <summary>Reads the screen's current orientation. Setting a portrait or landscape value turns the
		/// screen to it and holds it there whatever the device does; AutoRotation lets it follow the device
		/// (Turn) where an autorotate flag allows.</summary>
		public static ScreenOrientation orientation
		{
			get { return current; }
			set
			{
				if (value == ScreenOrientation.Unknown) return;
				autoRotation = value == ScreenOrientation.AutoRotation;
				Rotate(autoRotation ? device : value);
			}
		}

		/// <summary>The device is turned (the player's `turn`): an auto-rotating screen follows it where its
		/// autorotate flag allows, width and height swapping between portrait and landscape.</summary>
		public static void Turn(ScreenOrientation to)
		{
			device = to;
			if (autoRotation) Rotate(to);
		}

		static void Rotate(ScreenOrientation to)
		{
			bool allowed = !autoRotation || (to == ScreenOrientation.Portrait ? autorotateToPortrait : to == ScreenOrientation.PortraitUpsideDown ? autorotateToPortraitUpsideDown
				: to == ScreenOrientation.LandscapeRight ? autorotateToLandscapeRight : autorotateToLandscapeLeft);
			if (!allowed) return;
			current = to;
			bool portrait = to == ScreenOrientation.Portrait || to == ScreenOrientation.PortraitUpsideDown;
			if (portrait != (height > width))
			{
				int w = width;
				width = height;
				height = w;
			}
		}
	}
}
