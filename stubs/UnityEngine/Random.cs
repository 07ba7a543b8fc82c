// Stand-in for Unity's UnityEngine.Random: seedable; int Range excludes max, float Range includes it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int mSeed = Environment.TickCount;
		static System.Random mRng = new System.Random(mSeed);

		public static int seed { get { return mSeed; } set { mSeed = value; mRng = new System.Random(value); } }

		// In [0,1], both ends included.
		public static float value { get { return mRng.Next(0x800001) / (float)0x800000; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (min < max) return mRng.Next(min, max);
			return min == max ? min : max + 1 + mRng.Next(min - max);
		}
	}
}
