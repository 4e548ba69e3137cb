// Stands in for NGUI's UI2DSprite: a widget showing an engine Sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField]
	Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}
}
