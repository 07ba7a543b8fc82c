// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers that converts to and from int.
namespace UnityEngine
{
	public struct LayerMask
	{
		int mMask;

		public int value { get { return mMask; } set { mMask = value; } }

		public static implicit operator int(LayerMask m) { return m.mMask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.mMask = i; return m; }
	}
}
