// Stand-in for Unity's UnityEngine.Texture2D and TextureFormat: real pixels, PNG/JPG in (StbImageSharp) and PNG out (StbImageWriteSharp).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }

	public class Texture2D : Texture
	{
		public TextureFormat format;
		public bool linear;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			w = width;
			h = height;
			this.format = format;
			this.linear = linear;
		}

		public override int width { get { return w; } set { throw new Exception("Texture2D.width is read-only"); } }
		public override int height { get { return h; } set { throw new Exception("Texture2D.height is read-only"); } }
		/// <summary>
		/// Always 1 in this stub, unlike Unity, which counts the mip levels of a mipmapped texture.
		/// </summary>
		public int mipmapCount { get { return 1; } }

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge in this stub, also for
		/// GetPixelBilinear's samples; Unity repeats them when the wrap mode is Repeat.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Math.Min(Math.Max(x, 0), w - 1);
			y = Math.Min(Math.Max(y, 0), h - 1);
			return Pixels[y * w + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
			float tx = fx - x, ty = fy - y;
			Color a = Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), tx);
			Color b = Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), tx);
			return Color.Lerp(a, b, ty);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = color;
		}

		public Color[] GetPixels() { return GetPixels(0, 0, w, h); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			Color32[] p = Pixels;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = p[(y + j) * w + x + i];
			return result;
		}

		// Takes the first width*height entries, so a larger array is fine (ScratchableTexture passes one).
		public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			Color32[] p = Pixels;
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					p[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}

		public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }
		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length < w * h) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, Pixels, w * h);
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which compresses the pixels and changes format.
		/// </summary>
		public void Compress(bool highQuality) { }

		// As in Unity, the contents are undefined after a resize: here they are cleared.
		public bool Resize(int width, int height) { w = width; h = height; data = null; return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

		/// <summary>Decodes PNG or JPG bytes and takes their size; false (texture unchanged) when the data is no image.</summary>
		public bool LoadImage(byte[] bytes)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null) return false;
			// format keeps its old value in this stub, unlike Unity, where loading may change it
			// to suit the image.
			w = img.Width;
			h = img.Height;
			data = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				int src = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++, src += 4)
					data[y * w + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			Color32[] p = Pixels;
			byte[] raw = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
			{
				int dst = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++, dst += 4)
				{
					Color32 c = p[y * w + x];
					raw[dst] = c.r; raw[dst + 1] = c.g; raw[dst + 2] = c.b; raw[dst + 3] = c.a;
				}
			}
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}

		/// <summary>Copies a rectangle of the active render texture (or of the plain black screen when none is active) to (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Texture src = RenderTexture.active;
			Color32[] d = Pixels;
			int sx = (int)source.x, sy = (int)source.y;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
				{
					int x = destX + i, y = destY + j;
					if (x < 0 || y < 0 || x >= w || y >= h) continue;
					if (src == null) { d[y * w + x] = new Color32(0, 0, 0, 255); continue; }
					int rx = sx + i, ry = sy + j;
					if (rx >= 0 && ry >= 0 && rx < src.w && ry < src.h) d[y * w + x] = src.Pixels[ry * src.w + rx];
				}
		}
	}
}
