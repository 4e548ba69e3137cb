/*
 * Displays one player resource as an icon plus a formatted label, kept in sync with
 * PlayerResourceManager through the static change, patch and load events subscribed in
 * add_listeners. Changes to soft currencies redraw at once. Other types start
 * change_display_coroutine, which eases m_display_value toward the manager's current amount each
 * frame, drives the impact tween and sparkle particles, and then lets their timers run out.
 * Callers can hold the easing with counted pause/unpause requests, and can reparent the widget
 * onto a foreground panel; restore_parent returns it to the parent and position captured in
 * set_transform. Switching the resource type resets all animation state and resubscribes the
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetPlayerResource : MonoBehaviour
{
    /// <summary>
    /// Lower bound on the size of each easing step in change_display_coroutine; a gap of 0.05 is
    /// treated as 0.2 with its sign kept.
    /// </summary>
    private const double REQUIRED_DELTA = 0.2;

    /// <summary>
    /// Maps each resource type to its icon sprite name, and is also read by
    /// WidgetPlayerResourceDelta. Invalid maps to an empty name. A type missing from the table
    /// makes TryGetValue give null.
    /// </summary>
    public static readonly Dictionary<PlayerResourceType, string> PLAYER_RESOURCE_SPRITE = new Dictionary<PlayerResourceType, string>() {
        { PlayerResourceType.Invalid,                   string.Empty},
        { PlayerResourceType.CrateKey,                  "IconCrateKey"},
        { PlayerResourceType.CurrencyFestivalCapitalistHill, "IconCurrencyFestivalCapitalistHill"},
        { PlayerResourceType.CurrencyFestivalChristmas, "IconCurrencyFestivalChristmas"},
        { PlayerResourceType.CurrencyFestivalEaster,    "IconCurrencyFestivalEaster"},
        { PlayerResourceType.CurrencyFestivalHalloween, "IconCurrencyFestivalHalloween"},
        { PlayerResourceType.CurrencyFestivalIndependenceDay, "IconCurrencyFestivalIndependenceDay"},
        { PlayerResourceType.CurrencyFestivalLaborDay,  "IconCurrencyFestivalLaborDay"},
        { PlayerResourceType.CurrencyFestivalMotoCity,  "IconCurrencyFestivalMotoCity"},
        { PlayerResourceType.CurrencyFestivalStPatricks, "IconCurrencyFestivalStPatricks"},
        { PlayerResourceType.CurrencyFestivalSummer, "IconCurrencyFestivalSummer"},
        { PlayerResourceType.CurrencyFestivalSuperBowl, "IconCurrencyFestivalSuperBowl"},
        { PlayerResourceType.CurrencyFestivalThanksgiving, "IconCurrencyFestivalThanksgiving"},
        { PlayerResourceType.CurrencyFestivalValentines, "IconCurrencyFestivalValentines"},
        { PlayerResourceType.CurrencyGoldEmpire,        "IconCurrencyGoldEmpire"},
        { PlayerResourceType.CurrencyPremium,           "IconCurrencyPremium"},
        { PlayerResourceType.CurrencyPrestigeA,         "IconCurrencyPrestigeA"},
        { PlayerResourceType.CurrencyPrestigeB,         "IconCurrencyPrestigeB"},
        { PlayerResourceType.CurrencyPrestigeC,         "IconCurrencyPrestigeC"},
        { PlayerResourceType.CurrencySoftA,             "IconCurrencySoftA"},
        { PlayerResourceType.CurrencySoftB,             "IconCurrencySoftB"},
        { PlayerResourceType.CurrencySoftC,             "IconCurrencySoftC"},
        { PlayerResourceType.IncomeMultiplierA,         "IconIncomeMultiplierA"},
        { PlayerResourceType.IncomeMultiplierB,         "IconIncomeMultiplierB"},
        { PlayerResourceType.IncomeMultiplierC,         "IconIncomeMultiplierC"},
        { PlayerResourceType.QuestPoint,                "IconQuestPoint"},
        { PlayerResourceType.TokenGachaBronze,          "IconTokenGachaBronze"},
        { PlayerResourceType.TokenGachaSilver,          "IconTokenGachaSilver"},
        { PlayerResourceType.TokenGachaGold,            "IconTokenGachaGold"},
        { PlayerResourceType.TokenFortuneWheel,         "IconTokenFortuneWheel"},
        { PlayerResourceType.TokenPrestige,             "IconTokenPrestige"},
        { PlayerResourceType.TokenProductCurrencySoft,  "IconTokenProductCurrencySoft"},
        { PlayerResourceType.TokenProfitBoost,          "IconTokenProfitBoost"},
        { PlayerResourceType.TokenQuest,                "IconTokenQuest"},
        { PlayerResourceType.TokenQuestRefresh,         "IconTokenQuestRefresh"},
        { PlayerResourceType.VIP,                       "IconVIP"},
        { PlayerResourceType.VIPTime,                   "IconVIPTime"}
    };

    /// <summary>
    /// Resource shown; at runtime it is changed through change_player_resource_type, which also
    /// swaps the icon and the event subscriptions.
    /// </summary>
    [SerializeField]
    private PlayerResourceType m_resource_type;

    [SerializeField]
    private WidgetIcon2D m_icon;

    /// <summary>
    /// Toggled on when PlayerResourceManager reports the amount as maxed; only updated when no
    /// easing run is active.
    /// </summary>
    [SerializeField]
    private GameObject m_display_max;

    /// <summary>
    /// Target parent for pull_to_foreground; IsPulledToForeground compares the current parent
    /// against this panel's transform.
    /// </summary>
    [SerializeField]
    private UIPanel m_panel_foreground;

    [SerializeField]
    private Transform   m_flyoff_destination;

    [SerializeField]
    private Transform   m_flyoff_text_origin;

    /// <summary>
    /// Enabled while flyoffs of this type are active during a run; reset and disabled once
    /// m_remaining_impact_time runs out.
    /// </summary>
    [SerializeField]
    private UITweener m_impact_tween;

    [SerializeField]
    private ParticleSystem[] m_impact_particles;

    [SerializeField]
    private UILabel m_label;

    /// <summary>
    /// Easing rate per second: each frame the shown value moves by gap × m_frame_delta × deltaTime.
    /// For example, a gap of 100 with a rate of 5 and a deltaTime of 0.02 gives a step of 10.
    /// </summary>
    [SerializeField]
    private double m_frame_delta;

    /// <summary>
    /// Seconds the sparkle particles stay on after a run starts; set_widgets also compares the
    /// countdown against this to start them only once per run.
    /// </summary>
    [SerializeField]
    private float m_min_particle_time;

    /// <summary>
    /// Seconds the impact tween may stay enabled after a run starts, counted down in
    /// m_remaining_impact_time.
    /// </summary>
    [SerializeField]
    private float m_min_impact_time;

    /// <summary>
    /// Only applies to amounts above 999,999,999; smaller amounts are always formatted with zeros
    /// trimmed.
    /// </summary>
    [SerializeField]
    private bool m_trim_zeros = true;

    [SerializeField]
    private bool m_show_resource_name;

    /// <summary>
    /// Decimal places for the label; set_precision overwrites it for soft currencies.
    /// </summary>
    [SerializeField]
    private int m_precision;

    /// <summary>
    /// Filled lazily by pull_to_foreground or restore_parent, including inactive children.
    /// </summary>
    private UIWidget[]  m_widgets;
    private BoxCollider2D[] m_colliders;
    /// <summary>
    /// Enabled state of each entry in m_colliders at the same index, recorded at pull time so
    /// restore_parent can bring back colliders that were disabled.
    /// </summary>
    private bool[]      m_colliders_status;
    /// <summary>
    /// Home parent and local position, captured once by set_transform and restored by
    /// restore_parent.
    /// </summary>
    private Transform   m_parent;
    private Vector2     m_position_default = Vector2.zero;
    private Transform   m_transform;

    /// <summary>
    /// Value currently drawn; it lags the manager's amount while a run is easing.
    /// </summary>
    private double  m_display_value;
    private float   m_remaining_particle_time;
    private float   m_remaining_impact_time;
    /// <summary>
    /// Number of outstanding pause calls, clamped at zero so an extra unpause cannot go negative;
    /// change_player_resource_type resets it.
    /// </summary>
    private int     m_pause_requests;
    /// <summary>
    /// True while the easing loop runs. It blocks a second coroutine from starting and makes
    /// set_widgets draw m_display_value.
    /// </summary>
    private bool    m_display_updating;

    public bool IsPaused { get { return m_pause_requests > 0; } }

    public PlayerResourceType PlayerResourceType { get { return m_resource_type; } }

    public Transform FlyoffDestination { get { return m_flyoff_destination; } }

    public Transform FlyoffTextOrigin { get { return m_flyoff_text_origin; } }

    public bool IsDisplayUpdating { get { return m_display_updating; } }

    /// <summary>
    /// True only when the direct parent is the foreground panel's transform.
    /// </summary>
    public bool IsPulledToForeground { get { return m_transform.parent == m_panel_foreground.transform; } }

    public bool IsNameShowing
    {
        get
        {
            return m_show_resource_name;
        }
        set
        {
            // The name is appended in set_widgets, so the label is rebuilt only on an actual
            // change.
            if (value == m_show_resource_name)
                return;

            m_show_resource_name = value;

            set_widgets();
        }
    }

    /// <summary>
    /// Each call adds one request, which holds the easing loop until a matching unpause. With a
    /// positive pull_delay, pull_to_foreground is queued through GameHelper.wait_to_call; the
    /// default of -1 skips the pull.
    /// </summary>
    public void pause(float pull_delay = -1f)
    {
        m_pause_requests = Mathf.Max(0, m_pause_requests + 1);

        if (pull_delay > 0f)
            GameHelper.wait_to_call(this,
                () => {
                    pull_to_foreground();
                    return;
                }, pull_delay);
    }

    public void unpause()
    {
        m_pause_requests = Mathf.Max(0, m_pause_requests - 1);
    }

    /// <summary>
    /// Reparents the widget under the foreground panel, moves the whole hierarchy onto that panel's
    /// layer and tells each UIWidget its parent changed. It returns early when already pulled, so a
    /// second call cannot overwrite the recorded collider states with states it disabled itself.
    /// Nothing happens without a foreground panel.
    /// </summary>
    public void pull_to_foreground(bool disable_collision = false)
    {
        if (m_transform == null)
            set_transform();

        if ((m_panel_foreground == null) || (IsPulledToForeground))
            return;

        m_transform.parent = m_panel_foreground.transform;

        NGUITools.SetLayer(gameObject, m_panel_foreground.gameObject.layer);

        if (m_widgets == null)
            m_widgets = GetComponentsInChildren<UIWidget>(true);

        for (int i = 0, imax = m_widgets.Length; i < imax; ++i)
            m_widgets[i].ParentHasChanged();

        if (m_colliders == null)
        {
            m_colliders = GetComponentsInChildren<BoxCollider2D>(true);
            m_colliders_status = new bool[m_colliders.Length];
        }

        // Each state is recorded before the optional disabling, so the restore brings back the
        // pre-pull state.
        for (int i = 0; i < m_colliders.Length; ++i)
        {
            m_colliders_status[i] = m_colliders[i].enabled;

            if (disable_collision)
                m_colliders[i].enabled = false;
        }
    }

    /// <summary>
    /// Undoes pull_to_foreground: it returns to the parent from set_transform, resets the local
    /// position and the layer, and puts back the collider states recorded at pull time. Colliders
    /// are left alone if the widget was never pulled.
    /// </summary>
    public void restore_parent()
    {
        if (m_transform == null)
            set_transform();

        if (m_transform.parent == m_parent)
            return;

        m_transform.parent = m_parent;
        m_transform.localPosition = m_position_default;

        NGUITools.SetLayer(gameObject, m_parent.gameObject.layer);

        if (m_widgets == null)
            m_widgets = GetComponentsInChildren<UIWidget>(true);

        for (int i = 0, imax = m_widgets.Length; i < imax; ++i)
            m_widgets[i].ParentHasChanged();

        if (m_colliders == null || m_colliders_status == null)
            return;

        for (int i = 0; i < m_colliders.Length; ++i)
            m_colliders[i].enabled = m_colliders_status[i];
    }

    /// <summary>
    /// Retargets the widget to another resource. Running coroutines are stopped, and the particles,
    /// tween, updating flag and all pause requests are cleared, so no animation from the old type
    /// carries over. Listeners are resubscribed because the event used depends on the type. A type
    /// missing from PLAYER_RESOURCE_SPRITE passes null to change_sprite.
    /// </summary>
    public void change_player_resource_type(PlayerResourceType player_resource_type)
    {
        if (player_resource_type == m_resource_type)
            return;

        StopAllCoroutines();

        NGUITools.SetActive(m_impact_particles, false);

        m_display_updating = false;
        m_pause_requests = 0;

        if (m_impact_tween != null)
        {
            m_impact_tween.ResetToBeginning();
            m_impact_tween.enabled = false;
        }

        m_resource_type = player_resource_type;

        if (m_icon != null)
        {
            var sprite_name = string.Empty;

            PLAYER_RESOURCE_SPRITE.TryGetValue(player_resource_type, out sprite_name);

            m_icon.change_sprite(sprite_name);
        }

        add_listeners();
        restore_parent();
        refresh();
    }

    /// <summary>
    /// Redraws immediately. Invalid shows 0 without querying the manager.
    /// </summary>
    public void refresh()
    {
        var amount = (m_resource_type == PlayerResourceType.Invalid ? 0.0 : PlayerResourceManager.get_amount(m_resource_type));

        update_display(amount, true);
    }

    /// <summary>
    /// Draws the eased m_display_value during a run, or the manager's live amount otherwise, then
    /// formats the label by resource type.
    /// </summary>
    protected virtual void set_widgets()
    {
        double amount;

        if (m_display_updating)
        {
            // Currency display will be updated via per-frame coroutine for smooth animations.
            amount = m_display_value;

            // Resource tween animation
            if (m_impact_tween != null)
                m_impact_tween.enabled = FlyoffManager.is_any_active(m_resource_type);

            // Resource sparkle particles
            if ((m_impact_particles.Length > 0) &&
                (m_remaining_particle_time == m_min_particle_time) &&
                (PlayerResourceManager.get_amount(m_resource_type) > m_display_value) &&
                !m_impact_particles[0].gameObject.activeSelf)
            {
                // Particles start only on the first call of a run, while the countdown still
                // equals m_min_particle_time, and only when the real amount exceeds the shown one.
                // Falling amounts get no sparkle.
                NGUITools.SetActive(m_impact_particles, true);
            }

            // The countdowns also tick here during the loop, so the coroutine's tail only waits
            // out whatever time remains.
            m_remaining_particle_time -= Time.deltaTime;
            m_remaining_impact_time -= Time.deltaTime;
        }
        else
        {
            // Outside a run, the live amount is drawn and the max indicator refreshed.
            amount = (m_resource_type == PlayerResourceType.Invalid ? 0.0 : PlayerResourceManager.get_amount(m_resource_type));

            // Handle max display.
            if (m_display_max != null)
                NGUITools.SetActive(m_display_max, PlayerResourceManager.is_amount_maxed(m_resource_type));
        }

        if (m_label == null)
            return;

        var value = (string)null;

        // Above 999,999,999 the amount keeps its fraction and honours m_trim_zeros. Otherwise it
        // is floored and zeros are always trimmed; for example, 1234.7 is formatted from 1234.
        if (amount > 999999999)
            value = StringDefinitions.double_to_string(amount, m_precision, m_trim_zeros);
        else
            value = StringDefinitions.double_to_string(Math.Floor(amount), m_precision, true);

        // Soft currencies get a symbol prefix and income multipliers an x suffix. Only other types
        // can show the plural resource name.
        if (m_resource_type == PlayerResourceType.CurrencySoftA)
            UIHelper.set_value(m_label, string.Format("${0}", value));
        else if (m_resource_type == PlayerResourceType.CurrencySoftB)
            UIHelper.set_value(m_label, string.Format("§{0}", value));
        else if (m_resource_type == PlayerResourceType.CurrencySoftC)
            UIHelper.set_value(m_label, string.Format("฿{0}", value));
        else if (PlayerResourceManager.is_income_multiplier(m_resource_type))
            UIHelper.set_value(m_label, string.Format("{0}x", value));
        else if (m_show_resource_name)
            UIHelper.set_value(m_label, string.Format("{0} {1}", value, StringDefinitions.build_plurality(m_resource_type, amount)));
        else
            UIHelper.set_value(m_label, value);
    }

    /// <summary>
    /// Calls remove_listeners first, so repeated calls from Awake and each type change never leave
    /// duplicate subscriptions. Category checks run in order and the first match wins. Types
    /// outside every category and the switch receive only the patch and load-finished events.
    /// </summary>
    private void add_listeners()
    {
        remove_listeners();

        if (PlayerResourceManager.is_currency_festival(m_resource_type))
            PlayerResource.on_currency_festival_changed_event += on_player_resource_changed_listener;

        else if (PlayerResourceManager.is_currency_prestige(m_resource_type))
            PlayerResource.on_currency_prestige_changed_event += on_player_resource_changed_listener;

        else if (PlayerResourceManager.is_currency_soft(m_resource_type))
            PlayerResource.on_currency_soft_changed_event += on_player_resource_changed_listener;

        else if (PlayerResourceManager.is_income_multiplier(m_resource_type))
            PlayerResource.on_income_multiplier_changed_event += on_player_resource_changed_listener;

        else if (PlayerResourceManager.is_token(m_resource_type))
            PlayerResource.on_token_changed_event += on_player_resource_changed_listener;

        else
            switch (m_resource_type)
            {
                case PlayerResourceType.CurrencyGoldEmpire:
                    PlayerResource.on_currency_gold_empire_changed_event += on_player_resource_changed_listener;
                    break;
                case PlayerResourceType.CurrencyPremium:
                    PlayerResource.on_currency_premium_changed_event += on_player_resource_changed_listener;
                    break;
                case PlayerResourceType.CrateKey:
                    PlayerResource.on_crate_key_changed_event += on_player_resource_changed_listener;
                    break;
            }

        PlayerResourceManager.on_player_resource_patch_event += on_player_resource_patch_listener;
        SaveSystem.on_load_game_state_finished_event += on_load_game_state_finished_listener;
    }

    /// <summary>
    /// Unsubscribes from every event regardless of type; in C#, removing a handler that was never
    /// added is a no-op.
    /// </summary>
    private void remove_listeners()
    {
        PlayerResource.on_currency_festival_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_currency_prestige_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_currency_soft_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_income_multiplier_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_token_changed_event -= on_player_resource_changed_listener;

        PlayerResource.on_currency_gold_empire_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_currency_premium_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_crate_key_changed_event -= on_player_resource_changed_listener;

        PlayerResourceManager.on_player_resource_patch_event -= on_player_resource_patch_listener;
        SaveSystem.on_load_game_state_finished_event -= on_load_game_state_finished_listener;
    }

    /// <summary>
    /// Only soft currencies are adjusted: 5 digits in scientific format, 2 otherwise. Other types
    /// keep the serialized precision.
    /// </summary>
    private void set_precision()
    {
        if (PlayerResourceManager.is_currency_soft(m_resource_type))
            m_precision = (UIManager.NumberFormat == NumberFormat.Scientific ? 5 : 2);
    }

    /// <summary>
    /// Must run before any reparenting, or the foreground panel would be captured as the home
    /// parent.
    /// </summary>
    private void set_transform()
    {
        m_transform = transform;
        m_parent = transform.parent;
        m_position_default = m_transform.localPosition;
    }

    /// <summary>
    /// An immediate redraw sets the shown value at once. Otherwise amount is ignored, because the
    /// coroutine reads the manager's amount every frame. Inactive objects skip the coroutine, since
    /// Unity cannot start one on them.
    /// </summary>
    private void update_display(double amount, bool immediate)
    {
        if (immediate)
        {
            m_display_value = amount;
            set_widgets();
            return;
        }

        if (gameObject.activeInHierarchy)
            StartCoroutine(change_display_coroutine());
    }

    /// <summary>
    /// The target is re-read every frame, so changes arriving mid-run extend the same run instead
    /// of starting another.
    /// </summary>
    private IEnumerator change_display_coroutine()
    {
        // Only run one display update at a time.
        if (m_display_updating)
            yield break;

        m_display_updating = true;
        m_remaining_impact_time = m_min_impact_time;
        m_remaining_particle_time = m_min_particle_time;

        yield return null;

        // Interpolate display numbers towards the target, with a minimum change delta of 0.2.
        while (m_display_updating)
        {
            yield return null;

            // Paused frames keep the run alive without moving the number.
            if (IsPaused)
                continue;

            // Calculate display value.
            var display_value_target = PlayerResourceManager.get_amount(m_resource_type);
            var delta = display_value_target - m_display_value;

            // The step uses the gap measured before the move. Example: target 100, shown 0,
            // m_frame_delta 5, deltaTime 0.02 gives shown values of 10, then 19, then 27.1,
            // closing 10% of the gap each frame.
            delta = Math.Max(REQUIRED_DELTA, Math.Abs(delta)) * Math.Sign(delta);
            m_display_value += delta * m_frame_delta * Time.deltaTime;

            // The run ends when the gap was at most 1, or when the step overshot the target in
            // either direction. The shown value is then snapped to the target.
            if (Math.Abs(delta) <= 1.0)
                m_display_updating = false;

            else if ((delta < 0.0) &&
                (m_display_value < display_value_target))
                m_display_updating = false;

            else if ((delta > 0.0) &&
                (m_display_value > display_value_target))
                m_display_updating = false;

            // Handle display end.
            if (!m_display_updating)
                m_display_value = display_value_target;

            set_widgets();
        }

        // After easing, counts down the remaining particle and impact times and turns each effect
        // off when its time expires. The body runs at least once, even if both times are already
        // spent.
        do
        {
            m_remaining_particle_time -= Time.deltaTime;
            if (m_remaining_particle_time <= 0.0f)
                NGUITools.SetActive(m_impact_particles, false);

            m_remaining_impact_time -= Time.deltaTime;
            if (m_remaining_impact_time <= 0.0f &&
                m_impact_tween != null &&
                m_impact_tween.enabled)
            {
                m_impact_tween.ResetToBeginning();
                m_impact_tween.enabled = false;
            }

            yield return null;
        }
        while (m_remaining_particle_time > 0.0f || m_remaining_impact_time > 0.0f);
    }

    /// <summary>
    /// Ignores other types and inactive widgets. Soft currencies redraw at once, while others ease.
    /// An incentivized source adds one pause request only when none is pending, so a burst of
    /// rewards does not stack pauses. Cloud-save resolution never pauses.
    /// </summary>
    private void on_player_resource_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if ((player_resource == null) ||
            (player_resource.PlayerResourceType != m_resource_type) ||
            (gameObject == null) ||
            !gameObject.activeInHierarchy)
            return;

        update_display(player_resource.Amount, PlayerResourceManager.is_currency_soft(m_resource_type));

        if (source == PlayerResourceSource.CloudSaveResolution)
            return;

        if (!IsPaused && PlayerResourceManager.is_incentivized(source))
            pause();
    }

    private void on_player_resource_patch_listener(PlayerResourceType player_resource_type, double amount)
    {
        // Soft currencies draw the patched amount directly; other types ease toward the manager's
        // amount.
        if (player_resource_type == m_resource_type)
            update_display(amount, PlayerResourceManager.is_currency_soft(m_resource_type));
    }

    private void on_load_game_state_finished_listener()
    {
        refresh();
    }

    private void on_number_format_change()
    {
        // Precision is recomputed first so the redraw uses the new digit count.
        set_precision();
        refresh();
    }

    /// <summary>
    /// Festival widgets switch to the active festival currency, which rebuilds state only if the
    /// type differs. The updating flag is cleared because a run cut short by deactivation would
    /// otherwise stop every later coroutine at its guard. The value is then redrawn at once.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (PlayerResourceManager.is_currency_festival(m_resource_type))
            change_player_resource_type(FestivalManager.ActiveCurrencyFestival);

        NGUITools.SetActive(m_impact_particles, false);

        m_display_updating = false;

        if (m_impact_tween != null)
        {
            m_impact_tween.ResetToBeginning();
            m_impact_tween.enabled = false;
        }

         var amount = (m_resource_type == PlayerResourceType.Invalid ? 0.0 : PlayerResourceManager.get_amount(m_resource_type));

        update_display(amount, true);
    }

    private void OnDestroy()
    {
        // The static events hold delegates to this widget; removing them stops calls into a
        // destroyed object.
        remove_listeners();
    }

    /// <summary>
    /// Captures the home transform before anything can reparent it. It also sets precision and
    /// subscribes before OnEnable's first redraw.
    /// </summary>
    protected virtual void Awake()
    {
        if (m_transform == null)
            set_transform();

        set_precision();
        add_listeners();
    }
}
