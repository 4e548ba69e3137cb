/*
 * Announces the festival's current phase (active, concluding or preview) once per festival, phase
 * and activation date. show_if_pending shows it only when it is pending, the festival is available
 * and that phase has not been viewed. Dismissal records the phase as viewed in saved data. Save
 * keys are built lazily and cached in static fields until a festival state change clears them.
 * While shown, a timer counts the festival's remaining seconds and mirrors the text to extra
 * labels.
 */
using UnityEngine;

public class PopupFestivalState : PopupBase
{
    const string SAVE_KEY_BASE = "PopupFestivalState::{0}{1}{2}";

    [SerializeField] GameObject m_display_active;
    [SerializeField] GameObject m_display_concluding;
    [SerializeField] GameObject m_display_preview;
    
    [SerializeField] UILabel[] m_label_timers;

    static string s_save_key_active = string.Empty;
    static string s_save_key_concluding = string.Empty;
    static string s_save_key_preview = string.Empty;

    public static bool IsPending { get; set; }

    public static bool show_if_pending(UIShowSource source)
    {
        if (!IsPending)
        {
            return false;
        }

        // A failed check returns without clearing IsPending, so the request stays for a later
        // call.
        if (!FestivalManager.IsAvailable)
        {
            return false;
        }

        if (is_viewed(FestivalManager.ActiveFestival, FestivalManager.FeatureState))
        {
            return false;
        }

        PopupManager.show<PopupFestivalState>(source);
        IsPending = false;
        return true;
    }

    public static bool is_viewed(FestivalType festival_type, FeatureState feature_state)
    {
        return SaveSystem.get_bool(get_save_key(festival_type, feature_state));
    }

    static void set_viewed(FestivalType festival_type, FeatureState feature_state)
    {
        SaveSystem.set_bool(get_save_key(festival_type, feature_state), true);
    }

    static string get_save_key(FestivalType festival_type, FeatureState feature_state)
    {
        // All three keys are built together from the festival type and date given on the first
        // call. They are reused until on_festival_state_changed_listener clears them.
        if (string.IsNullOrEmpty(s_save_key_active))
        {
            s_save_key_active     = build_save_key(festival_type, FeatureState.Active);
            s_save_key_concluding = build_save_key(festival_type, FeatureState.Concluding);
            s_save_key_preview    = build_save_key(festival_type, FeatureState.Preview);
        }

        switch (feature_state)
        {
        case FeatureState.Active:     return s_save_key_active;
        case FeatureState.Concluding: return s_save_key_concluding;
        case FeatureState.Preview:    return s_save_key_preview;
        }

        return string.Empty;
    }

    static string build_save_key(FestivalType festival_type, FeatureState feature_state)
    {
        // Each key is the festival and state names from the enum cache followed by the activation
        // date's short-long string.
        return string.Format(SAVE_KEY_BASE,
                             EnumCache.FESTIVAL_TYPE[festival_type],
                             EnumCache.FEATURE_STATE[feature_state],
                             FestivalManager.DateActive.to_short_long_string());
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        var current_feature_state = FestivalManager.FeatureState;

        NGUITools.SetActive(m_display_active,     current_feature_state == FeatureState.Active);
        NGUITools.SetActive(m_display_concluding, current_feature_state == FeatureState.Concluding);
        NGUITools.SetActive(m_display_preview,    current_feature_state == FeatureState.Preview);

        start_timer();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        set_viewed(FestivalManager.ActiveFestival, FestivalManager.FeatureState);
    }

    protected override void fetch_seconds()
    {
        m_seconds = FestivalManager.SecondsRemaining;
        // The threshold is SECONDS_IN_MINUTE * 60 * 48 seconds, which is 48 hours when that
        // constant is 60. Below it, the timer labels change color.
        UIHelper.set_timer_color(m_label_timer, m_seconds < GameHelper.SECONDS_IN_MINUTE * 60 * 48);
        UIHelper.set_timer_color(m_label_timers, m_seconds < GameHelper.SECONDS_IN_MINUTE * 60 * 48);
    }

    protected override void on_timer_changed()
    {
        // Copies the main timer label's text to the extra labels on each tick.
        UIHelper.set_value(m_label_timers, m_label_timer.text);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
    }

    void on_festival_state_changed_listener()
    {
        dismiss();

        // Clearing the cache makes the next key lookup rebuild the keys for the new state and
        // date.
        s_save_key_active = string.Empty;
        s_save_key_concluding = string.Empty;
        s_save_key_preview = string.Empty;
    }
}
