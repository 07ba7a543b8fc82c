// Stand-in for the community TextureScale script: nearest-pixel and bilinear rescaling of a Texture2D's pixels.
using System;
using System.Threading.Tasks;
using UnityEngine;

public static class TextureScale
{
	/// <summary>Resizes the texture in place, each new pixel taking the nearest source pixel.</summary>
	public static void Point(Texture2D tex, int newWidth, int newHeight)
	{
		Apply(tex, ScaleToArray(tex, newWidth, newHeight, false), newWidth, newHeight);
	}

	/// <summary>
	/// The scaled pixels (rows bottom to top, as GetPixels) without touching the texture; rows are
	/// computed in parallel.
	/// </summary>
	public static Color[] ThreadedScaleToArray(Texture2D tex, int newWidth, int newHeight, bool useBilinear)
	{
		return ScaleToArray(tex, newWidth, newHeight, useBilinear);
	}

	static void Apply(Texture2D tex, Color[] pixels, int newWidth, int newHeight)
	{
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(pixels);
		tex.Apply();
	}

	static Color[] ScaleToArray(Texture2D tex, int newWidth, int newHeight, bool useBilinear)
	{
		int w = tex.width, h = tex.height;
		Color[] src = tex.GetPixels();
		Color[] dst = new Color[Math.Max(0, newWidth) * Math.Max(0, newHeight)];
		if (w <= 0 || h <= 0 || dst.Length == 0)
			return dst;
		float sx = (float)w / newWidth, sy = (float)h / newHeight;
		Parallel.For(0, newHeight, y =>
		{
			for (int x = 0; x < newWidth; x++)
			{
				Color c;
				if (!useBilinear)
				{
					c = src[Math.Min(h - 1, (int)(y * sy)) * w + Math.Min(w - 1, (int)(x * sx))];
				}
				else
				{
					// Pixel centres: destination centre mapped into source space, then the 2x2 blend.
					float u = Math.Max(0f, (x + 0.5f) * sx - 0.5f), v = Math.Max(0f, (y + 0.5f) * sy - 0.5f);
					int x0 = Math.Min(w - 1, (int)u), y0 = Math.Min(h - 1, (int)v);
					int x1 = Math.Min(w - 1, x0 + 1), y1 = Math.Min(h - 1, y0 + 1);
					float fx = u - x0, fy = v - y0;
					Color bottom = Lerp(src[y0 * w + x0], src[y0 * w + x1], fx);
					Color top = Lerp(src[y1 * w + x0], src[y1 * w + x1], fx);
					c = Lerp(bottom, top, fy);
				}
				dst[y * newWidth + x] = c;
			}
		});
		return dst;
	}

	static Color Lerp(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}
