/*
 * Lists festival objectives in a scrollable screen and keeps its title, video button, timer label
 * and sale and video badges in step with FestivalManager. Showing the screen builds the scroller
 * first, snaps to the most relevant objective, then calls refresh and starts the timer. The timer
 * tick, festival state changes and a completed video each call refresh again. Unpause and crate
 * purchases update only the two badges, and only while the screen is showing.
 */
using UnityEngine;
using System;

public class ScreenFestivalObjectives : ScreenScrollable
{
	#region Fields

	[SerializeField] private WidgetPlayerResource m_widget_currency_festival;
	[SerializeField] private UIButton m_button_currency_festival;
	[SerializeField] private UIButton m_button_launcher;
    [SerializeField] private UIButton m_button_watch_videos;
	[SerializeField] private UILabel m_label_timer_info;
	[SerializeField] private UILabel m_label_title;
	[SerializeField] private UILabel m_label_watch_videos_button;
    [SerializeField] private GameObject m_display_sale;
	[SerializeField] private GameObject m_display_video_available;

	/// <summary>
	/// Raised by on_watch_video_click only while the festival is active, before the base class
	/// handles the click.
	/// </summary>
	public static event Action on_watch_click_event;

	#endregion
	#region Properties

	public WidgetPlayerResource WidgetCurrencyFestival { get { return m_widget_currency_festival; } }

	#endregion
	#region Event Handlers

	public void on_currency_festival_click()
	{
		PopupManager.show<PopupFestivalCrates>(UIShowSource.ScreenFestivalObjectivesButtonCurrencyFestival);
	}

	public void on_festival_launcher_click()
	{
		dismiss();
		ScreenManager.show<ScreenFestivalLauncher>(UIShowSource.ScreenFestivalObjectivesButtonLauncher);
	}

	public override void on_watch_video_click()
	{
		// Outside the active state the click is dropped, so neither the event nor the base video
		// flow runs.
		if(FestivalManager.FeatureState != FeatureState.Active)
			return;
		
		// Event.
		if(on_watch_click_event != null)
		{
			on_watch_click_event();
		}
		
		base.on_watch_video_click();
	}

	public override bool on_incent_complete(int points = 0)
	{
		// A zero or negative point count counts as a failed video, so nothing is granted and the
		// caller gets false.
		if(points <= 0)
            return false;
		
		RewardPlayerResource reward = FestivalManager.incent_video_successful();
		PopupManager.handle_reward(reward, false, UIShowSource.ScreenFestivalObjectivesButtonWatch);
        // Refreshing after the grant lets the watch button switch to its countdown if no further
        // video is available.
        refresh();
        return true;
	}

	#endregion
	#region Screen Functionality

	public override void refresh()
    {
        base.refresh();

		bool is_active = FestivalManager.FeatureState == FeatureState.Active;

		// While active, the title is formatted with the display name of the active festival;
		// otherwise a concluding title with no argument is shown.
		if(is_active)
			UIHelper.set_loc(m_label_title, "TITLE_FESTIVAL_PRIZES", StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);
		else
			UIHelper.set_loc(m_label_title, "TITLE_FESTIVAL_CONCLUDING");

		if(FestivalManager.IsIncentAvailable)
        {
            UIHelper.set_loc(m_label_watch_videos_button, "LABEL_WATCH_VIDEO");
            m_button_watch_videos.IsAvailable = true;
        }
        else
        {
            // With no video available, the label counts down to midnight while the festival is
            // active and shows zero once it is not.
            UIHelper.set_timer(m_label_watch_videos_button, is_active ? Main.SecondsUntilMidnight : 0);
            m_button_watch_videos.IsAvailable = false;
        }

        UIHelper.set_loc(m_label_timer_info, is_active ? "LABEL_FESTIVAL_TIMER_ACTIVE" : "LABEL_CLAIM_PRIZES");
        // The launcher and festival currency buttons are available only while the festival is
        // active.
        m_button_launcher.IsAvailable = m_button_currency_festival.IsAvailable = is_active;

        NGUITools.SetActive(m_display_sale, ProductFestivalCrate.IsCratesOnSale);
        NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
    }

    protected override void on_show_start()
    {
        // The scroller data must be built before snap_to_target, which reads
        // m_scrollable_base.Data to choose where to snap.
        base.on_show_start();

		// Setup scroller.
		refresh_scrollable_base(false);

		// Snap to level task most relevant to the player.
		snap_to_target();

        refresh();
        start_timer();
    }
    
    protected override ISortable[] fetch_data()
    {
        // While hidden, an empty array is returned and FestivalManager is not asked for
        // objectives.
        if(!IsShowing)
            return new ISortable[] { };
        
        return FestivalManager.get_objectives();
    }

    protected override void fetch_seconds()
    {
        // The timer turns red once fewer than two days' worth of seconds remain in the festival.
        m_seconds = FestivalManager.SecondsRemaining;

        // Set the timer to red in the last 2 days.
        UIHelper.set_timer_color(m_label_timer, m_seconds < GameHelper.SECONDS_PER_DAY * 2);
    }
    
    protected override void on_timer_changed()
    {
        refresh();
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        
        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
        // A state change refetches the seconds and refreshes; a purchase only toggles the badges.
        ProductFestivalCrate.on_product_purchased_event += on_product_purchased_listener;
	}

	#endregion
	#region Misc

	/// <summary>
	/// Two passes: first the first objective whose own reward, or any of its sub-objectives'
	/// rewards, is ready; only if none, the first objective with progress below 1. For objectives A
	/// (complete, nothing ready), B (progress 0.4) and C (a sub-objective ready), C wins because
	/// the whole first pass runs before the second. If neither pass matches, null is passed to
	/// snap_to_data.
	/// </summary>
	private void snap_to_target()
	{
		FestivalObjective target = null;

        // Null or empty data returns without snapping at all.
        if(GameHelperTycoon.is_null_empty(m_scrollable_base.Data))
            return;
        
        // Reward ready.
        for(int i = 0; target == null && i < m_scrollable_base.Data.Length; i++)
        {
			FestivalObjective objective = m_scrollable_base.Data[i] as FestivalObjective;

			if(objective.IsRewardReady)
			{
				target = objective;
				break;
			}

			// The break leaves only this inner loop; the outer loop's target == null condition
			// then stops the scan.
			for(int j = 0; target == null && j < objective.SubObjectives.Length; j++)
			{
				FestivalObjective.SubObjective sub_objective = objective.SubObjectives[j];

				if(sub_objective.IsRewardReady)
				{
					target = objective;
					break;
				}
			}
		}

        // Incomplete.
        for(int i = 0; target == null && i < m_scrollable_base.Data.Length; i++)
        {
			FestivalObjective objective = m_scrollable_base.Data[i] as FestivalObjective;

			if(objective.Progress < 1d)
			{
				target = objective;
				break;
			}
		}

		m_scrollable_base.snap_to_data(target);
	}

    #endregion
    #region Event Listeners

    private void on_festival_state_changed_listener()
    {
        // Seconds are refetched before refresh so the timer value and its red colour follow the
        // new state.
        fetch_seconds();
        refresh();
    }

    protected override void on_game_unpause_listener()
    {
        base.on_game_unpause_listener();

        // Only the sale and video badges are updated here, not the rest of the screen.
        if(IsShowing)
        {
            NGUITools.SetActive(m_display_sale, ProductFestivalCrate.IsCratesOnSale);
            NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
        }
    }

    private void on_product_purchased_listener(ProductBase product, ProductSource source)
    {
        if(IsShowing)
        {
            NGUITools.SetActive(m_display_sale, ProductFestivalCrate.IsCratesOnSale);
            NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
        }
    }
    
    #endregion
}
