// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: sorted keys evaluated as cubic Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps keys sorted by time and turns away a key whose time is already taken. Evaluates
	/// between neighbouring keys as a cubic Hermite segment, holding the end values outside the
	/// keys and stepping where a tangent is infinite. Unlike Unity's curve, it has no key weights
	/// or wrap modes.
	/// </summary>
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public class AnimationCurve
	{
		readonly List<Keyframe> mKeys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return mKeys.ToArray(); }
			set { mKeys.Clear(); if (value != null) foreach (Keyframe k in value) AddKey(k); }
		}
		public int length { get { return mKeys.Count; } }
		public Keyframe this[int index] { get { return mKeys[index]; } }

		// Returns the index of the new key in time order, or -1 when a key already has that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < mKeys.Count && mKeys[i].time < key.time) i++;
			if (i < mKeys.Count && mKeys[i].time == key.time) return -1;
			mKeys.Insert(i, key);
			return i;
		}
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		// Outside the keys the curve holds its first/last value.
		public float Evaluate(float time)
		{
			int n = mKeys.Count;
			if (n == 0) return 0f;
			if (time <= mKeys[0].time) return mKeys[0].value;
			if (time >= mKeys[n - 1].time) return mKeys[n - 1].value;
			int i = 1;
			while (mKeys[i].time < time) i++;
			Keyframe k0 = mKeys[i - 1], k1 = mKeys[i];
			float dt = k1.time - k0.time;
			float m0 = k0.outTangent, m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeStart == timeEnd ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
