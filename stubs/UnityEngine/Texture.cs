// Stand-in for Unity's UnityEngine.Texture (+FilterMode, TextureWrapMode, WrapMode): a size and a plain pixel buffer (rows bottom-up).
namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp }

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Texture : Object
	{
		internal int w, h;
		internal Color32[] data;

		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
		public float mipMapBias;

		// The pixel buffer, made on first use, w*h entries, index y*w + x with y = 0 at the bottom.
		internal Color32[] Pixels
		{
			get
			{
				if (data == null || data.Length != w * h) data = new Color32[w * h];
				return data;
			}
		}

		internal void Fill(Color32 c)
		{
			Color32[] p = Pixels;
			for (int i = 0; i < p.Length; i++) p[i] = c;
		}

		// Nearest-neighbour copy of the whole of src onto the whole of this texture.
		internal void CopyScaled(Texture src)
		{
			if (src == null || src.w == 0 || src.h == 0) return;
			Color32[] s = src.Pixels, d = Pixels;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					d[y * w + x] = s[(y * src.h / h) * src.w + x * src.w / w];
		}
	}
}
