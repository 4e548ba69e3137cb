/*
 * Alerts the player to an active video event once per event activation and records in SaveSystem
 * that it has been seen. show_if_pending needs a pending flag, an Active event and no saved viewed
 * flag; the flag is written when the popup is dismissed. The save key joins the event type, the
 * Active state name and the activation date. It is cached in a static string that the state-change
 * listener empties, so the next lookup rebuilds it. on_go_click opens the event's screen and, for
 * prestige events, the prestige screen or the map of the event's lineage.
 */
using UnityEngine;

/*==========================================================================================
 * This popup alerts the player that the current Video Event state has changed
 *=========================================================================================*/

public class PopupVideoEventState : PopupBase
{
    [SerializeField] private WidgetPlayerResourceDelta m_widget_player_resource;

    private const string SAVE_KEY_BASE = "PopupVideoEventState::{0}{1}{2}";

    private static string s_save_key_active = string.Empty;

    public static bool IsPending { get; set; }

    /// <summary>
    /// The flag is cleared only when the popup is shown; a failed check leaves IsPending set, so a
    /// later call can still show it.
    /// </summary>
    public static bool show_if_pending(UIShowSource source)
    {
        if (!IsPending)
            return false;

        if (VideoEventManager.FeatureState != FeatureState.Active)
            return false;

        if (is_viewed(VideoEventManager.ActiveVideoEvent, VideoEventManager.FeatureState))
            return false;

        PopupManager.show<PopupVideoEventState>(source);
        IsPending = false;
        return true;
    }

    public static bool is_viewed(VideoEventType video_event_type, FeatureState feature_state)
    {
        return SaveSystem.get_bool(get_save_key(video_event_type));
    }

    private static void set_viewed(VideoEventType video_event_type, FeatureState feature_state)
    {
        SaveSystem.set_bool(get_save_key(video_event_type), true);
    }

    /// <summary>
    /// The key is built once and reused until the cache is emptied, so it keeps the event and
    /// activation date that were current when it was first built.
    /// </summary>
    private static string get_save_key(VideoEventType video_event_type)
    {
        if (string.IsNullOrEmpty(s_save_key_active))
            s_save_key_active = build_save_key(video_event_type, FeatureState.Active);
        return s_save_key_active;
    }

    private static string build_save_key(VideoEventType video_event_type, FeatureState feature_state)
    {
        // Fills SAVE_KEY_BASE with the event type name, the feature state name and the short form
        // of DateActive, so a new activation date gives a key not yet marked as viewed.
        return string.Format(SAVE_KEY_BASE, EnumCache.VIDEO_EVENT_TYPE[video_event_type], EnumCache.FEATURE_STATE[feature_state], GameHelperTycoon.to_short_long_string(VideoEventManager.DateActive));
    }

    public void on_go_click()
    {
        dismiss();

        VideoEventType video_event_type = VideoEventManager.ActiveVideoEvent;

        if (video_event_type == VideoEventType.FortuneWheel)
            ScreenManager.show<ScreenFortuneWheel>(UIShowSource.PopupVideoEventStateButtonGo);
        else if (video_event_type == VideoEventType.GoldEmpire)
            ScreenManager.show<ScreenGoldEmpire>(UIShowSource.PopupVideoEventStateButtonGo);

        // After the event screen opens above, prestige events also switch to the prestige screen
        // or lineage.
        if (!VideoEventManager.is_prestige(video_event_type))
            return;

        LineageType lineage_type = VideoEventManager.get_lineage_type(video_event_type);

        if (lineage_type == KingdomManager.ActiveLineage)
        {
            ScreenManager.show<ScreenPrestige>(UIShowSource.PopupVideoEventStateButtonGo);
            return;
        }

        // Without a ScreenMap instance the lineage stays unchanged.
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();

        if (screen_map == null)
            return;

        screen_map.switch_lineage(lineage_type);
        KingdomManager.set_active_lineage(lineage_type);
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        m_widget_player_resource.populate(new PlayerResourceDelta(VideoEventManager.ActivePlayerResource, VideoEventManager.CurrencyAmount));
        start_timer();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        set_viewed(VideoEventManager.ActiveVideoEvent, VideoEventManager.FeatureState);
    }

    protected override void fetch_seconds() { m_seconds = VideoEventManager.SecondsRemaining; }

    protected override void add_listeners()
    {
        base.add_listeners();
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }

    /// <summary>
    /// Emptying the cached key makes the next lookup use the new event's type and date.
    /// </summary>
    private void on_video_event_state_changed_listener()
    {
        dismiss();
        s_save_key_active = string.Empty;
    }
}
