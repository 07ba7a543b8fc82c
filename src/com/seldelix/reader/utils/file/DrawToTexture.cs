using UnityEngine;

namespace com.seldelix.reader.utils.file {

	/// <summary>
	/// Draws brush textures into other textures.
	/// </summary>
	public static class DrawToTexture {

		/// <summary>
		/// Subtracts the brush's alpha from the target's alpha (never below zero) in the brush-sized square
		/// centred on x/y; pixels outside the target are skipped. The target is applied afterwards.
		/// </summary>
		public static void MinSubtractiveSplatAlphaToTexture(Texture2D target, int x, int y, Texture2D brush) {
			int left = x - brush.width / 2;
			int bottom = y - brush.height / 2;
			for (int by = 0; by < brush.height; by++) {
				int ty = bottom + by;
				if (ty < 0 || ty >= target.height) {
					continue;
				}
				for (int bx = 0; bx < brush.width; bx++) {
					int tx = left + bx;
					if (tx < 0 || tx >= target.width) {
						continue;
					}
					float brushAlpha = brush.GetPixel(bx, by).a;
					if (brushAlpha <= 0) {
						continue;
					}
					Color pixel = target.GetPixel(tx, ty);
					pixel.a = Mathf.Max(0, pixel.a - brushAlpha);
					target.SetPixel(tx, ty, pixel);
				}
			}
			target.Apply();
		}
	}
}
