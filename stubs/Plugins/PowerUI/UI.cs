// Stand-in for PowerUI's UI and ResolutionInfo: the global settings that its HTML views lay out with.
using UnityEngine;

namespace PowerUI
{
	/// <summary>Scale of CSS pixels to screen pixels.</summary>
	public class ResolutionInfo
	{
		public float Ratio;

		public ResolutionInfo(float ratio)
		{
			Ratio = ratio;
		}
	}

	public static class UI
	{
		public static ResolutionInfo Resolution = new ResolutionInfo(1f);
		public static FilterMode TextFilterMode = FilterMode.Bilinear;
		/// <summary>Body text size in CSS pixels that the content-size estimate uses.</summary>
		public static float FontSize = 16f;
		public static bool Started;

		public static void Start()
		{
			Started = true;
		}

		public static void Destroy()
		{
			Started = false;
		}
	}
}
