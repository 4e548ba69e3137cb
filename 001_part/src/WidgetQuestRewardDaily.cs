/*
 * Shows one daily quest reward slot, whose position comes from the last two characters of its
 * GameObject name. refresh picks a collected, pending, ready or empty state from the quest
 * manager's current reward index and countdown. Collected slots rebuild their reward view from a
 * type and amount saved under per-slot keys, while other states clear those keys. refresh_timer
 * counts a local copy of the countdown down by half a second per call, calls refresh when it
 * reaches zero, and publishes this slot's timer effects and flyoff transform through static
 * properties.
 */
using UnityEngine;

public class WidgetQuestRewardDaily : MonoBehaviour
{
    /// <summary>
    /// Set by whichever slot last ran refresh_timer while pending and current, so these point at
    /// the slot now counting down.
    /// </summary>
    public static GameObject DisplayTimerEffects { get; private set; }
    public static Transform TransformTimerFlyoff { get; private set; }

    /// <summary>
    /// Filled with a kind and a slot index; for example, Amount and 3 give
    /// WidgetQuestRewardDaily::Amount3.
    /// </summary>
    private const string SAVE_KEY_PREFIX = "WidgetQuestRewardDaily::{0}{1}";

    [SerializeField] private WidgetPlayerResourceDelta m_widget_player_resource;

    [SerializeField] private UILabel m_label_quest_point;
    [SerializeField] private UILabel m_label_timer;
    [SerializeField] private GameObject m_display_collected;
    [SerializeField] private GameObject m_display_empty;
    [SerializeField] private GameObject m_display_pending;
    [SerializeField] private GameObject m_display_quest_point;
    [SerializeField] private GameObject m_display_ready;
    [SerializeField] private GameObject m_display_timer_effects;
    [SerializeField] private Transform m_transform_timer_flyoff;

    private PlayerResourceDelta m_player_resource_delta;
    private string m_save_key_player_resource_type;
    private string m_save_key_amount;

    private double m_seconds;

    /// <summary>
    /// -1 means the name has not been parsed yet.
    /// </summary>
    private int m_index = -1;
    public int Index
    {
        get
        {
            if (m_index == -1)
            {
                // The name must end in two characters that parse as an integer; a name ending in
                // 07 gives 7. A trailing -1 parses and is clamped to 0. Shorter or non-numeric
                // endings throw.
                string index_as_string = gameObject.name.Substring(gameObject.name.Length - 2, 2);
                m_index = Mathf.Max(0, int.Parse(index_as_string));
            }
            return m_index;
        }
    }

    /// <summary>
    /// Backed by SaveSystem under this slot's key, which refresh must build first.
    /// </summary>
    private double Amount
    {
        get { return SaveSystem.get_double(m_save_key_amount, 0.0); }
        set { SaveSystem.set_double(m_save_key_amount, value); }
    }

    private PlayerResourceType PlayerResourceType
    {
        get { return SaveSystem.get_enum<PlayerResourceType>(m_save_key_player_resource_type); }
        set { SaveSystem.set_enum<PlayerResourceType>(m_save_key_player_resource_type, value); }
    }

    //--------------------------//
    // Public methods           //
    //--------------------------//
    public void on_collect_click()
    {
        // Queue up and populate the reward.
        RewardBase reward = QuestManager.get_reward_daily();
        PopupManager.handle_reward(reward, true, UIShowSource.WidgetQuestRewardDailyButtonCollect);
        // The as-cast gives null for rewards that are not RewardPlayerResource, and populate then
        // falls back to any saved values.
        populate_player_resource(reward as RewardPlayerResource);
    }

    public void refresh()
    {
        // Player resource save keys.
        if (string.IsNullOrEmpty(m_save_key_player_resource_type))
        {
            // Keys are built once per instance, on the first refresh.
            m_save_key_player_resource_type = string.Format(SAVE_KEY_PREFIX, "PlayerResource", Index);
            m_save_key_amount = string.Format(SAVE_KEY_PREFIX, "Amount", Index);
        }

        // Timer
        m_seconds = QuestManager.SecondsRemainingRewardDaily;

        UIHelper.set_value(m_label_quest_point, "+" + QuestManager.NumQuestPointDaily);

        int current_daily_reward = QuestManager.CurrentDailyReward;
        // Collected when the manager reports -1 or a later reward index. Example: with current
        // reward 2, slots 0 and 1 are collected. Slot 2 is ready once the countdown ends and
        // pending before that. Slot 3 is pending while time remains and empty afterwards.
        NGUITools.SetActive(m_display_collected, current_daily_reward == -1 || current_daily_reward > Index);
        // The lines below read activeSelf of displays set just above, so their order matters.
        NGUITools.SetActive(m_display_pending, !m_display_collected.activeSelf && m_seconds > 0.0);
        NGUITools.SetActive(m_display_quest_point, !m_display_collected.activeSelf);
        NGUITools.SetActive(m_display_ready, m_seconds <= 0.0 && current_daily_reward == Index);
        NGUITools.SetActive(m_display_empty, !m_display_collected.activeSelf && !m_display_pending.activeSelf && !m_display_ready.activeSelf);

        // Collected slots show the saved reward, and every other state wipes the saved type and
        // amount.
        if (m_display_collected.activeSelf)
        {
            populate_player_resource();
        }
        else
        {
            clear();
        }
    }

    public void refresh_timer()
    {
        // Do nothing if the pending display is not active.
        if (!m_display_pending.activeSelf)
        {
            return;
        }

        // Check if the reward is correct
        if (QuestManager.CurrentDailyReward != Index)
        {
            // Only the slot matching the current reward counts down; the others blank their timer.
            UIHelper.set_value(m_label_timer, string.Empty);
            return;
        }

        // Cache display timer effects and transform so that it can be referenced from it.
        DisplayTimerEffects = m_display_timer_effects;
        TransformTimerFlyoff = m_transform_timer_flyoff;

        // Check if time remains.
        if (m_seconds <= 0.0)
        {
            return;
        }

        // Each call removes half a second, so the display tracks real time only at two calls per
        // second. Example: 1.2 becomes 0.7, then 0.2, then -0.3, which triggers refresh.
        m_seconds -= 0.5;
        UIHelper.set_timer(m_label_timer, m_seconds);

        if (m_seconds <= 0.0)
        {
            refresh();
        }
    }

    //--------------------------//
    // Private/Protected methods     //
    //--------------------------//
    private void clear()
    {        
        // Resets the saved values as well as the cached delta, so later refreshes cannot rebuild
        // an old reward.
        Amount = 0.0;
        PlayerResourceType = PlayerResourceType.Invalid;
        m_player_resource_delta = null;
    }

    private void populate_player_resource(RewardPlayerResource reward = null)
    {
        if (reward != null)
        {
            PlayerResourceType = reward.PlayerResourceType;
            Amount = reward.PlayerResourceDelta.Amount;
        }

        // Built only once; later calls reuse it even when the saved values change, until clear
        // resets it.
        if (m_player_resource_delta == null && PlayerResourceType != PlayerResourceType.Invalid && Amount > 0.0)
        {
            m_player_resource_delta = new PlayerResourceDelta(PlayerResourceType, Amount);
        }
        
        // Called even when the delta is still null, for example when nothing valid has been saved.
        m_widget_player_resource.populate(m_player_resource_delta, false);
    }
}
