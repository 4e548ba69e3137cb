// Stands in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				return widget.alpha;
			}
			UIPanel panel = GetComponent<UIPanel>();
			return (panel != null) ? panel.alpha : 1f;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = value;
				return;
			}
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
