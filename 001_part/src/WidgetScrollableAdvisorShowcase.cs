/*
 * Plays the slide-in or slide-out clip on the inherited animation, and does nothing when that
 * animation is null.
 */
using UnityEngine;

public class WidgetScrollableAdvisorShowcase : WidgetScrollableAdvisor
{
	[SerializeField] private AnimationClip m_slide_in_animation;
	[SerializeField] private AnimationClip m_slide_out_animation;

	public void play_showcase_animation(bool slide_in)
	{
		if(m_animation == null)
		{
			return;
		}

		if(slide_in)
		{
			m_animation.Play(m_slide_in_animation.name);
		}
		else
		{
			m_animation.Play(m_slide_out_animation.name);
		}
	}
}
