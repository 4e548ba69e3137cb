// Stands in for NGUI's UITweener: a tween that runs while enabled, over game time (or real time when ignoreTimeScale), and fires onFinished at its end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	// The tween whose onFinished delegates are running.
	public static UITweener current;

	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool m_started;
	float m_start_time;
	float m_amount_per_delta = 1000f;
	float m_factor;

	// Change of the factor per second, negative while playing in reverse.
	public float amountPerDelta
	{
		get
		{
			float amount = (duration > 0f) ? 1f / duration : 1000f;
			return (m_amount_per_delta < 0f) ? -amount : amount;
		}
	}

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!m_started)
		{
			delta = 0f;
			m_started = true;
			m_start_time = time + delay;
		}
		if (time < m_start_time)
		{
			return;
		}
		m_amount_per_delta = amountPerDelta;
		if (duration == 0f)
		{
			m_factor = (m_amount_per_delta < 0f) ? 0f : 1f;
		}
		else
		{
			m_factor += m_amount_per_delta * delta;
		}
		if (style == Style.Loop)
		{
			if (m_factor > 1f)
			{
				m_factor -= Mathf.Floor(m_factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f)
			{
				m_factor = 1f - (m_factor - Mathf.Floor(m_factor));
				m_amount_per_delta = -m_amount_per_delta;
			}
			else if (m_factor < 0f)
			{
				m_factor = -m_factor;
				m_factor -= Mathf.Floor(m_factor);
				m_amount_per_delta = -m_amount_per_delta;
			}
		}
		if (style == Style.Once && (duration == 0f || m_factor > 1f || m_factor < 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			enabled = false;
			UITweener before = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = before;
		}
		else
		{
			Sample(m_factor, false);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void Play(bool forward)
	{
		m_amount_per_delta = Mathf.Abs(amountPerDelta) * (forward ? 1f : -1f);
		if (!enabled)
		{
			enabled = true;
			m_started = false;
		}
		Update();
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	// Back to the start of the current direction: 0 going forward, 1 in reverse.
	public virtual void ResetToBeginning()
	{
		m_started = false;
		m_factor = (m_amount_per_delta < 0f) ? 1f : 0f;
		Sample(m_factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// Adds the tween to the object if missing and starts it from the beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.m_started = false;
		comp.m_factor = 0f;
		comp.duration = duration;
		comp.m_amount_per_delta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
