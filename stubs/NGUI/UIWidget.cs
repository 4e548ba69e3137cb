// Stands in for NGUI's UIWidget: a widget's colour, alpha, size and pivot held as plain state (no rendering).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
	}

	[SerializeField]
	protected Color mColor = Color.white;
	[SerializeField]
	protected Pivot mPivot = Pivot.Center;
	[SerializeField]
	protected int mWidth = 100;
	[SerializeField]
	protected int mHeight = 100;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public virtual Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public virtual float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public Vector2 pivotOffset
	{
		get { return NGUIMath.GetPivotOffset(mPivot); }
	}

	// Nothing is drawn here, so a widget never has a draw call.
	public UIDrawCall drawCall
	{
		get { return null; }
	}

	// Fits the object's box collider to the widget's rectangle.
	public void ResizeCollider()
	{
		Vector2 po = pivotOffset;
		Vector2 center = new Vector2((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight);
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.center = center;
			box.size = new Vector3(mWidth, mHeight, box.size.z);
		}
		BoxCollider2D box2d = GetComponent<BoxCollider2D>();
		if (box2d != null)
		{
			box2d.offset = center;
			box2d.size = new Vector2(mWidth, mHeight);
		}
	}

	public virtual void MakePixelPerfect()
	{
	}

	public virtual void ParentHasChanged()
	{
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	void Update()
	{
		OnUpdate();
	}
}
