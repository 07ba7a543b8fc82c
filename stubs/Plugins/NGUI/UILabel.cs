// Stand-in for NGUI's UILabel: keeps text, colour, fonts and style; answers its printed size (NGUIText's estimate) and resizes itself as its overflow method asks.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Crispness { Never, OnDesktop, Always }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;

	public string text { get { return mText; } set { mText = value ?? ""; ProcessText(); } }
	public UIFont font { get { return mFont; } set { mFont = value; } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; ProcessText(); } }
	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; ProcessText(); } }
	public bool multiLine { get { return mMaxLineCount != 1; } set { mMaxLineCount = value ? 0 : 1; } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessText(); } }

	/// <summary>The text as printed (wrapped at the width unless the label grows freely); sets NGUIText to this label's settings, as NGUI does.</summary>
	public string processedText { get { UpdateNGUIText(); return NGUIText.WrapText(mText); } }

	public Vector2 printedSize { get { UpdateNGUIText(); return NGUIText.CalculatePrintedSize(mText); } }

	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.spacingY = mSpacingY;
		NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : mWidth;
	}

	/// <summary>ResizeFreely takes the printed size, ResizeHeight the printed height at the current width.</summary>
	public void ProcessText()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
		Vector2 size = printedSize;
		int h = Mathf.Max(Mathf.CeilToInt(size.y), mFontSize);
		if (mOverflow == Overflow.ResizeFreely) SetDimensions(Mathf.CeilToInt(size.x), h);
		else SetDimensions(mWidth, h);
	}

	public override void MakePixelPerfect() { ProcessText(); }
	protected override void OnResize() { ProcessText(); }
}
