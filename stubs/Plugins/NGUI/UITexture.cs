// Stand-in for NGUI's UITexture: a widget that shows a whole texture; keeps texture, material and shader; pixel-perfect takes the texture's size.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;

	public override Texture mainTexture { get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; } }
	public override Material material { get { return mMat; } set { mMat = value; } }
	public override Shader shader { get { return mMat != null ? mMat.shader : mShader; } set { mShader = value; } }

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) SetDimensions(tex.width, tex.height);
	}
}
