// Stand-in for NGUI's UIAtlas: a sprite atlas; keeps its material and the atlas that replaces it.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] UIAtlas mReplacement;
	public Material spriteMaterial { get { return mReplacement != null ? mReplacement.spriteMaterial : material; } set { material = value; } }
	public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value != this ? value : null; } }
}
