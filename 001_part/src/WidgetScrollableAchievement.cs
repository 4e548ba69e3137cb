/*
 * A scroll-list row for one achievement. populate accepts only a WidgetData wrapper and hides the
 * row for anything else, then sets the name and icon and calls refresh. refresh rebuilds the
 * claim, complete and reward displays, the progress text and the stars from the live achievement.
 * on_click claims a claimable reward, plays a premium-currency flyoff and refreshes twice. Stars
 * that glow are tiers reached since the wrapper was built.
 */
using UnityEngine;

public class WidgetScrollableAchievement : WidgetScrollable
{
	#region WIDGET DATA
	public class WidgetData : ISortable
	{
		public WidgetData(Achievement achievement)
		{
			Achievement = achievement;
			// Snapshot of the tier when the wrapper is created; refresh compares against it so
			// that only newly earned stars glow.
			FirstNewTier = achievement.TierCurrent;
		}

		public Achievement Achievement { get; private set; }
		public int FirstNewTier { get; private set; }

		public string DisplayName
		{
			get { return Achievement.DisplayName; }
		}

		public string UniqueID
		{
			get { return Achievement.UniqueID; }
		}

		public int SortWeight
		{
			get { return Achievement.SortWeight; }
		}
	}
	#endregion

	[SerializeField] GameObject			m_display_incomplete;
	[SerializeField] GameObject			m_display_complete;
	[SerializeField] GameObject			m_display_claim;
	[SerializeField] GameObject			m_display_reward;
	[SerializeField] WidgetIcon2D		m_icon;
	[SerializeField] UILabel			m_label_name;
	[SerializeField] UILabel			m_label_goal;
	[SerializeField] UILabel			m_label_progress;
	[SerializeField] UIButton			m_button_claim;
	[SerializeField] UILabel[]			m_labels_reward_amount;
	[SerializeField] UISpriteToggle[]	m_stars;
	[SerializeField] GameObject[]		m_star_glows;

	WidgetData m_data;

	#region WIDGET OVERRIDE
	public override ISortable Data
	{
		get { return m_data; }
	}

	public override void populate(object data)
	{
		m_data = data as WidgetData;
		if (m_data == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		UIHelper.set_value(m_label_name, m_data.Achievement.DisplayName);

		if (m_icon != null)
			m_icon.change_sprite(m_data.Achievement.Sprite);

		refresh();
	}

	public override void refresh()
	{
		if (m_data == null)
			return;

		bool can_claim = m_data.Achievement.CanClaim;
		m_button_claim.IsAvailable = can_claim;
		NGUITools.SetActive(m_display_claim, can_claim);
		NGUITools.SetActive(m_display_complete, m_data.Achievement.Complete);
		NGUITools.SetActive(m_display_incomplete, !m_data.Achievement.Complete);
		// The reward preview shows only while the achievement is neither complete nor claimable.
		NGUITools.SetActive(m_display_reward, !m_data.Achievement.Complete && !can_claim);
		UIHelper.set_value(m_label_goal, m_data.Achievement.Description);

		if (m_label_progress != null)
		{
			UIHelper.set_value(m_label_progress, m_data.Achievement.Complete ? Localization.Get("LABEL_COMPLETE") : StringDefinitions.build_progress(m_data.Achievement.TierProgress, m_data.Achievement.TierGoal));
			// Only text longer than 16 characters is split, and text without "/ " stays unchanged.
			if (m_label_progress.text.Length > 16)
				UIHelper.set_value(m_label_progress, m_label_progress.text.Replace("/ ", "/\n"));	// hacky force a line-break
		}

		UIHelper.set_value(m_labels_reward_amount, m_data.Achievement.NextRewardAmount);

		// stars
		for (int i = 0; i < m_stars.Length; ++i)
			m_stars[i].toggle(i < m_data.Achievement.TierCurrent);

		// Worked example: with TierCurrent 3 and FirstNewTier 1, stars 0 to 2 are toggled on, but
		// only indices 1 and 2 glow.
		for (int i = 0; i < m_star_glows.Length; ++i)
			NGUITools.SetActive(m_star_glows[i], i < m_data.Achievement.TierCurrent && !(i < m_data.FirstNewTier));
	}
	#endregion

	public void on_click()
	{
		if (!m_data.Achievement.CanClaim)
			return;

		// show a flyoff
		FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.CurrencyPremium, m_data.Achievement.NextRewardAmount, 0f, m_display_reward.transform, false);

		// claim the new reward and refresh
		m_data.Achievement.claim();
		refresh();
		GameHelper.wait_to_call (this, refresh, 0.1f, false);
	}
}
