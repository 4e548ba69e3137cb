// Stands in for NGUI's UITexture: a widget showing a texture (kept, not drawn).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField]
	Texture mTexture;
	[SerializeField]
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	public override void MakePixelPerfect()
	{
		if (mTexture != null && mTexture.width > 0 && mTexture.height > 0)
		{
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}
