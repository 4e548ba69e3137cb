/*
 * Shows an advisor's level, an "x/y" progress label and a fill bar, and animates the bar when
 * experience is added. populate and refresh draw the current state, while prepopulate draws the
 * state one count earlier so increment_xp_bar can fill toward the new value. The widget is hidden
 * unless the level is above zero and AdvisorManager.HasHadDuplicate is set.
 */
using UnityEngine;
using System.Collections;

public class WidgetAdvisorLevel : MonoBehaviour
{
	AdvisorBase m_advisor;

	[SerializeField]
	GameObject m_display_max_level;

	[SerializeField]
	GameObject m_display_standard;

	[SerializeField]
	UILabel m_label_level;

	[SerializeField]
	UILabel m_label_progress;

	[SerializeField]
	UISprite m_sprite_progress;

	[SerializeField]
	float m_xp_frame_delta = 0.1f;

	public void populate(AdvisorBase advisor)
	{
		m_advisor = advisor;
		refresh();
	}

	/// <summary>
	/// Example: on a level up with previous requirement 10, current requirement 20 and count 20, it
	/// shows the previous level, "9/10" and a 0.9 bar. Without a level up, requirements 20 and 35
	/// with count 25 show "4/15".
	/// </summary>
	public void prepopulate(AdvisorBase advisor, bool is_level_up)
	{
		m_advisor = advisor;
		NGUITools.SetActive(m_display_max_level, false);
		NGUITools.SetActive(m_display_standard, true);
		if (is_level_up)
		{
			m_label_level.set_loc("LABEL_LEVEL", m_advisor.Level - 1);
			m_label_progress.set_value(string.Format(
				"{0}/{1}",
				m_advisor.CurrentCount - 1 - m_advisor.LevelRequirementPrevious,
				m_advisor.LevelRequirementCurrent - m_advisor.LevelRequirementPrevious));
			m_sprite_progress.fillAmount = 
				m_advisor.Level == 0 ? 
				0 : 
				(float)(m_advisor.CurrentCount - 1 - m_advisor.LevelRequirementPrevious) / (float)(m_advisor.LevelRequirementCurrent - m_advisor.LevelRequirementPrevious);
		}
		else
		{
			m_label_level.set_loc("LABEL_LEVEL", m_advisor.Level);
			m_label_progress.set_value(string.Format(
				"{0}/{1}",
				m_advisor.CurrentCount - 1 - m_advisor.LevelRequirementCurrent,
				m_advisor.LevelRequirementNext - m_advisor.LevelRequirementCurrent));
			m_sprite_progress.fillAmount = 
				m_advisor.Level == 0 ? 
				0 : 
				(float)(m_advisor.CurrentCount - 1 - m_advisor.LevelRequirementCurrent) / (float)(m_advisor.LevelRequirementNext - m_advisor.LevelRequirementCurrent);
		}
		NGUITools.SetActive(this, m_advisor.Level > 0 && AdvisorManager.HasHadDuplicate);
	}

	public void refresh()
	{
		if (m_advisor == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		NGUITools.SetActive(m_display_max_level, m_advisor.IsMaxLevel);
		NGUITools.SetActive(m_display_standard, !m_advisor.IsMaxLevel);
		m_sprite_progress.fillAmount = m_advisor.LevelProgress;
		refresh_text();
		NGUITools.SetActive(this, m_advisor.Level > 0 && AdvisorManager.HasHadDuplicate);
	}

	public void increment_xp_bar(System.Action callback)
	{
		if (!AdvisorManager.HasHadDuplicate)
		{
			return;
		}
		NGUITools.SetActive(this, true);
		// Coroutines cannot start while an ancestor is inactive, so the final state is drawn and
		// callback runs at once.
		if (!gameObject.activeInHierarchy)
		{
			m_sprite_progress.fillAmount = m_advisor.LevelProgress;
			refresh_text();
			if (callback != null)
			{
				callback();
			}
			return;
		}
		StopAllCoroutines();
		StartCoroutine(increment_xp_bar_coroutine(callback));
	}

	/// <summary>
	/// Matches the label to the bar: final text when the bar already shows current progress. A
	/// level just gained shows the previous level with a full "n/n". Otherwise it shows current
	/// progress.
	/// </summary>
	public void increment_xp_label()
	{
		if (!AdvisorManager.HasHadDuplicate)
		{
			return;
		}
		NGUITools.SetActive(this, true);
		{
			if (m_sprite_progress.fillAmount == m_advisor.LevelProgress)
			{
				refresh_text();
			}
			else if (m_advisor.LevelProgress == 0)
			{
				m_label_level.set_loc("LABEL_LEVEL", m_advisor.Level - 1);
				m_label_progress.set_value(string.Format("{0}/{1}", m_advisor.CurrentCount - m_advisor.LevelRequirementPrevious, m_advisor.CurrentCount - m_advisor.LevelRequirementPrevious));
			}
			else
			{
				m_label_level.set_loc("LABEL_LEVEL", m_advisor.Level);
				m_label_progress.set_value(string.Format("{0}/{1}", m_advisor.CurrentCount - m_advisor.LevelRequirementCurrent, m_advisor.LevelRequirementNext - m_advisor.LevelRequirementCurrent));
			}
		}
	}

	void refresh_text()
	{
		m_label_level.set_loc("LABEL_LEVEL", m_advisor.Level);
		if (m_advisor.IsMaxLevel)
		{
			m_label_progress.set_loc("LABEL_MAX");
		}
		else
		{
			m_label_progress.set_value(string.Format(
				"{0}/{1}",
				m_advisor.CurrentCount - m_advisor.LevelRequirementCurrent,
				m_advisor.LevelRequirementNext - m_advisor.LevelRequirementCurrent));
		}
	}

	IEnumerator increment_xp_bar_coroutine(System.Action callback)
	{
		// After a level up (progress back at 0 while the bar holds some fill), the bar first runs
		// to full. The 0.25 s pause shows it full before refresh resets it. Fill grows by
		// m_xp_frame_delta per second, so 0.1 takes ten seconds for a full bar.
		float target = m_sprite_progress.fillAmount > 0 && m_advisor.LevelProgress == 0 ? 1.0f : m_advisor.LevelProgress;
		while (m_sprite_progress.fillAmount < target)
		{
			yield return null;
			m_sprite_progress.fillAmount += m_xp_frame_delta * Time.deltaTime;
		}
		if (m_sprite_progress.fillAmount == 1 && m_advisor.LevelProgress == 0)
		{
			yield return new WaitForSeconds(0.25f);
		}
		refresh();
		if (callback != null)
		{
			callback();
		}
	}
}
