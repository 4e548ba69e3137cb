/*
 * Lists, as scrollable rows, each kingdom of the active lineage that is unlocked or has house
 * purchases, and shows progress of the gold empire video event. The list is rebuilt on show
 * according to m_is_data_dirty, which dismissal sets and fetch_data clears. scroll_to_affordable
 * scans each listed kingdom's franchises for an affordable gilded upgrade and scrolls to that
 * kingdom. Videos grant rewards through VideoEventManager, and afterwards only the video event
 * display is redrawn, not the rows.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ScreenGoldEmpire : ScreenScrollable
{
    #region Fields

	[SerializeField] private WidgetPlayerResource m_widget_currency_gold_empire;
    [SerializeField] private GameObject m_display_video_event;
    [SerializeField] private GameObject m_display_video_event_max;
	[SerializeField] private UILabel m_label_video_event;
    [SerializeField] private UIAnchor[] m_anchors;

    #endregion
    #region Properties

    public WidgetPlayerResource WidgetCurrencyGoldEmpire { get { return m_widget_currency_gold_empire; } }
    
    #endregion
    #region Event Handlers

    public void on_currency_gold_empire_click()
	{
		PopupManager.show<PopupCurrencyGoldEmpireOffer>(UIShowSource.ScreenGoldEmpireButtonCurrencyGoldEmpire);
	}

	public override void on_watch_video_click()
	{
		// The click is ignored unless the gold empire event has a video available.
		if(!VideoEventManager.is_video_available(VideoEventType.GoldEmpire))
			return;
		
		base.on_watch_video_click();
	}

	public override bool on_incent_complete(int points = 0)
	{
		if(points <= 0)
            return false;

		RewardPlayerResource reward = VideoEventManager.incent_video_successful();

		// A null reward returns false and shows no popup.
		if(reward == null)
			return false;

		PopupManager.handle_reward(reward, false, UIShowSource.ScreenGoldEmpireButtonWatch);
		// Only the video event widgets are redrawn; the kingdom rows are left as they are.
		refresh_video_event();
        return true;
	}

	#endregion
	#region Screen Functionality

	/// <summary>
	/// Targets the first kingdom, in list order, with a purchased, non-maxed franchise whose next
	/// gilded level costs no more than the held currency. With 500 held and costs 800 then 400, the
	/// second franchise selects its kingdom. With no match, null goes to scroll_to_data.
	/// </summary>
	public Coroutine scroll_to_affordable()
    {
        ISortable target = null;
        double current_currency_gold_empire = PlayerResourceManager.get_amount(PlayerResourceType.CurrencyGoldEmpire);

        for(int i = 0; i < m_scrollable_base.Data.Length && target == null; i++)
        {
            KingdomDefinition kingdom_definition = m_scrollable_base.Data[i] as KingdomDefinition;
            List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdom_definition.KingdomType);

            for(int j = 0; j < franchises.Count && target == null; j++)
            {
                BuildingFranchise franchise = franchises[j];

                // Null, unpurchased and fully gilded franchises have no next upgrade to price.
                if(franchise == null || !franchise.IsPurchased || franchise.IsMaxedGilded)
                    continue;
                
                // The price of the next level; a franchise at gilded level 2 is checked against
                // the cost of level 3.
                double gilded_upgrade_cost = franchise.Definition.get_gilded_upgrade_cost(franchise.GildedLevel + 1);

                if(gilded_upgrade_cost <= current_currency_gold_empire)
                    target = kingdom_definition;
            }
        }

        return m_scrollable_base.scroll_to_data(target);
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        refresh_video_event();
		// Passes the dirty flag, which is true after any dismissal and false once fetch_data has
		// built a list.
		refresh_scrollable_base(m_is_data_dirty);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

		// Marking the data stale makes the next show pass true to refresh_scrollable_base.
		m_is_data_dirty = true;
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }
    
    protected override ISortable[] fetch_data()
    {
        // While hidden, an empty array is returned and the dirty flag is left set.
        if(!IsShowing)
            return new ISortable[] { };
        
        // Get list of kingdom types in the current lineage.
        List<KingdomType> lineage_types = KingdomManager.KINGDOMS[KingdomManager.ActiveLineage];
        List<KingdomDefinition> definitions = new List<KingdomDefinition>(2);
        
        for(int i = 0; i < lineage_types.Count; i++)
        {
            KingdomType type = lineage_types[i];
            
            // Check if this kingdom is unlocked or has been prestiged into.
            if(KingdomManager.is_kingdom_unlocked(type) || Statistics.get_num_house_purchases(type) > 0)
            {
                // Add the kingdom definition.
                definitions.Add(KingdomManager.get_kingdom_definition(type));
            }
        }

		// Cleared only after a list has actually been built while showing.
		m_is_data_dirty = false;
        return definitions.ToArray();
    }
    
    protected override void fetch_seconds()
    {
        m_seconds = VideoEventManager.SecondsRemaining;
    }

	/// <summary>
	/// Shows the gold empire video event and how many of its videos remain.
	/// </summary>
	private void refresh_video_event()
	{
		NGUITools.SetActive(m_display_video_event, VideoEventManager.is_active(VideoEventType.GoldEmpire));
		// The max display is keyed only on zero videos remaining, separately from whether the
		// event is active.
		NGUITools.SetActive(m_display_video_event_max, VideoEventManager.NumVideosRemaining == 0);
		UIHelper.set_loc(m_label_video_event, "PHRASE_VIDEOS_REMAINING",
			VideoEventManager.NumVideosRemaining, VideoEventManager.NumVideosRemaining + VideoEventManager.NumVideosWatched);
	}

	#endregion
	#region Events Handlers
	
	private void on_video_event_state_changed_listener()
	{
		// Event state changes redraw only the video event display, and only while the screen is
		// showing.
		if(IsShowing)
			refresh_video_event();
	}
    
    #endregion
}
