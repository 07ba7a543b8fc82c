// Stand-in for Unity's UnityEngine.Rect: x/y/width/height rectangle with min/max edges.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		float mX, mY, mWidth, mHeight;

		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mWidth = width; mHeight = height; }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mWidth; } set { mWidth = value; } }
		public float height { get { return mHeight; } set { mHeight = value; } }
		// Setting a min edge keeps the opposite edge where it was.
		public float xMin { get { return mX; } set { float m = xMax; mX = value; mWidth = m - mX; } }
		public float yMin { get { return mY; } set { float m = yMax; mY = value; mHeight = m - mY; } }
		public float xMax { get { return mX + mWidth; } set { mWidth = value - mX; } }
		public float yMax { get { return mY + mHeight; } set { mHeight = value - mY; } }
		public Vector2 center { get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); } set { mX = value.x - mWidth / 2f; mY = value.y - mHeight / 2f; } }
		public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
		public Vector2 size { get { return new Vector2(mWidth, mHeight); } set { mWidth = value.x; mHeight = value.y; } }

		// Min edges inclusive, max edges exclusive.
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
		public bool Overlaps(Rect o) { return o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax; }

		public static bool operator ==(Rect a, Rect b) { return a.mX == b.mX && a.mY == b.mY && a.mWidth == b.mWidth && a.mHeight == b.mHeight; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public override bool Equals(object other)
		{
			if (!(other is Rect)) return false;
			Rect o = (Rect)other;
			return mX.Equals(o.mX) && mY.Equals(o.mY) && mWidth.Equals(o.mWidth) && mHeight.Equals(o.mHeight);
		}
		public override int GetHashCode() { return mX.GetHashCode() ^ (mWidth.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mHeight.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(left:{0:F2}, top:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight); }
	}
}
