/*
 * Quest-list row that offers a refresh of the standard quests in three ways: pay the refresh price
 * in currency, spend a refresh token, or watch to accelerate the refresh timer. populate publishes
 * this row's effect object and flyoff anchor through static properties. refresh then rebuilds the
 * labels, buttons and countdown from QuestManager state.
 */
using UnityEngine;

/// <summary> Quest refresh prefab specific logic. </summary> 
public class WidgetScrollableQuestRefresh : WidgetScrollableQuest
{
    [SerializeField] GameObject m_display_timer_effects = null;
    [SerializeField] Transform m_transform_timer_flyoff = null; //!< The refresh widget reference for the particle anchor. 

    /// <summary>
    /// These are static, so the references exposed are those of the most recently populated row.
    /// </summary>
    public static GameObject DisplayTimerEffects { get; private set; }
    public static Transform TransformTimerFlyoff { get; private set; }

    public override void on_skip_click()
    {
        PlayerResourceDelta cost_delta = QuestManager.get_refresh_price();

        // remove_amount both checks and deducts the price, and quests refresh only after payment
        // succeeded, using the resource type actually paid.
        if (!PlayerResourceManager.remove_amount(cost_delta, PlayerResourceSource.QuestRefresh))
        {            
            PopupManager.show<PopupNotEnoughCurrencyPremium>(new object[] { cost_delta, UIShowSource.ScreenQuestsButtonRefresh });
            return;
        }

        QuestManager.refresh_quests(cost_delta.PlayerResourceType);
    }

    public override void on_skip_token_click()
    {
        PlayerResourceDelta cost_delta = QuestManager.get_refresh_price();

        // Unlike on_skip_click, a failed payment here ends silently without a popup.
        if (!PlayerResourceManager.remove_amount(cost_delta, PlayerResourceSource.QuestRefresh))
            return;

        QuestManager.refresh_quests(cost_delta.PlayerResourceType);
    }

    public override void on_watch_click()
    {
        // The screen lookup is cached on first use.
        if (m_screen_quests == null)
            m_screen_quests = ScreenManager.get<ScreenQuests>();

        m_screen_quests.on_accelerate_refresh_click();
    }
    
    public override void fetch_seconds()
    { 
        m_seconds = QuestManager.SecondsRemainingQuestRefresh;
    }

    public override void populate(object data)
    {
        DisplayTimerEffects = m_display_timer_effects;
        TransformTimerFlyoff = m_transform_timer_flyoff;

        refresh();
    }

    public override void refresh()
    {
        NGUITools.SetActive(m_button_skip_token, PlayerResourceManager.has_amount(PlayerResourceType.TokenQuestRefresh, 1));

        // The currency skip button shows only when the token button does not, so at most one of
        // the two is visible.
        NGUITools.SetActive(m_button_skip, !m_button_skip_token.is_active());

        // Counts unlocked standard slots that have no active quest. For example, 4 unlocked and 1
        // active gives 3 and the plural phrase, while 1 or fewer uses the singular phrase.
        int num_unlocked = QuestManager.get_num_unlocked(QuestCategory.Standard) - QuestManager.get_num_active(QuestCategory.Standard);

        if (num_unlocked > 1)
            UIHelper.set_loc(m_label_display_name, "PHRASE_QUEST_REFRESH_NOW_PLURAL", num_unlocked);
            
        else
            UIHelper.set_loc(m_label_display_name, "PHRASE_QUEST_REFRESH_NOW");

        UIHelper.set_value(m_label_skip_price, QuestManager.get_refresh_price().Amount);
        UIHelper.set_loc(m_label_description, "PHRASE_SPEED_UP", StringDefinitions.build_timer(QuestManager.SecondsAccelerateRefresh));

        m_button_watch.IsAvailable = QuestManager.IsAvailableAccelerateQuestRefresh;

        // The seconds must be fetched before refresh_timer draws them.
        fetch_seconds();
        refresh_timer();
    }
}
