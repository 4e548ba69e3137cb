// Stands in for NGUI's UIBasicSprite: the shared state of sprite-like widgets (draw type, fill amount).
public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
	}

	[UnityEngine.SerializeField]
	protected Type mType = Type.Simple;
	[UnityEngine.SerializeField]
	protected float mFillAmount = 1f;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = UnityEngine.Mathf.Clamp01(value); }
	}
}
