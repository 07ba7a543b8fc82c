// Stand-in for NGUI's UIBasicSprite and UISprite: a widget that shows a named sprite of an atlas (kept as values; no drawing).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	[SerializeField] protected Type mType = Type.Simple;
	public Type type { get { return mType; } set { mType = value; } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
	public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }
	public override void MakePixelPerfect() { }
}
