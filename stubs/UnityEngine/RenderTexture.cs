// Stand-in for Unity's UnityEngine.RenderTexture (+RenderTextureFormat, RenderTextureReadWrite): a render target with plain pixels.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }

	public enum RenderTextureReadWrite { Default, Linear, sRGB }

	public class RenderTexture : Texture
	{
		static List<RenderTexture> pool = new List<RenderTexture>();

		/// <summary>The current render target: GL.Clear, Graphics.Blit and Texture2D.ReadPixels work on it; null is the screen.</summary>
		public static RenderTexture active;

		public int depth;
		public RenderTextureFormat format;
		public RenderTextureReadWrite readWrite;
		public int antiAliasing = 1;
		public bool useMipMap;
		bool created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			w = width;
			h = height;
			this.depth = depth;
			this.format = format;
			this.readWrite = readWrite;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			// This pool matches only size and format, so a reused texture keeps its own depth,
			// read/write mode and anti-aliasing, unlike Unity, which matches all of them.
			int i = pool.FindIndex(t => t != null && t.w == width && t.h == height && t.format == format);
			if (i < 0) return new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing };
			RenderTexture rt = pool[i];
			pool.RemoveAt(i);
			return rt;
		}

		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !pool.Contains(temp)) pool.Add(temp); }

		public bool Create() { created = true; return true; }
		public bool IsCreated() { return created; }
		public void Release() { created = false; data = null; }
		public void DiscardContents() { }
		public void MarkRestoreExpected() { }
	}
}
