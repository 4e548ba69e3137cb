// Stands in for NGUI's UIPanel: a group of widgets with its own alpha, depth and clip region (nothing clipped or drawn).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField]
	float mAlpha = 1f;
	[SerializeField]
	int mDepth = 0;
	[SerializeField]
	Vector2 mClipOffset = Vector2.zero;
	[SerializeField]
	Vector4 mClipRange = Vector4.zero;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	// Height of the clip region (x, y centre, z width, w height); an unclipped panel sees the whole screen.
	public float height
	{
		get { return (mClipRange.w > 0f) ? mClipRange.w : Screen.height; }
	}
}
