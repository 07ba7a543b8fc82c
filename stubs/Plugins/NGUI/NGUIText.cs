// Stand-in for NGUI's NGUIText: the printing settings of the last label asked, and an estimate of a text's printed size (glyphs half the font size wide, lines wrapped at rectWidth).
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	public static int fontSize = 16;
	public static float spacingY = 0f;
	public static int rectWidth = 1000000;

	public static float GlyphWidth { get { return fontSize * 0.5f; } }

	/// <summary>The width of the longest line and the height of all lines, after wrapping at rectWidth.</summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = WrapText(text).Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
		return new Vector2(longest * GlyphWidth, lines.Length * fontSize + (lines.Length - 1) * spacingY);
	}

	/// <summary>Breaks lines at spaces so no line is wider than rectWidth (a single long word stays whole).</summary>
	public static string WrapText(string text)
	{
		int perLine = Mathf.Max(1, Mathf.FloorToInt(rectWidth / GlyphWidth));
		StringBuilder sb = new StringBuilder();
		string[] paragraphs = text.Replace("\r", "").Split('\n');
		for (int p = 0; p < paragraphs.Length; ++p)
		{
			if (p > 0) sb.Append('\n');
			int lineLen = 0;
			foreach (string word in paragraphs[p].Split(' '))
			{
				if (lineLen > 0 && lineLen + 1 + word.Length > perLine) { sb.Append('\n'); lineLen = 0; }
				else if (lineLen > 0) { sb.Append(' '); lineLen++; }
				sb.Append(word);
				lineLen += word.Length;
			}
		}
		return sb.ToString();
	}
}
