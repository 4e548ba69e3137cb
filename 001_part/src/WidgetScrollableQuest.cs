using UnityEngine;
using System.Collections;

/// <summary>
/// Scrollable row for one quest. Claim and skip each run as a single coroutine, and while either
/// runs, refresh leaves the display alone so the animation is not overwritten.
/// </summary>
public class WidgetScrollableQuest : WidgetScrollable, IPoolResource
{
    /// <summary> The speed at which the progress bar fills when skipping a quest. </summary> 
    [SerializeField] protected float m_progress_fill_speed = 0.1f;

    // Widget Children
    [SerializeField] protected WidgetPlayerResourceDelta m_widget_points;
    [SerializeField] protected WidgetPlayerResourceDelta m_widget_reward;
    [SerializeField] protected WidgetStarRarity          m_widget_star_rarity;

    // Widget Reference Variables
    [SerializeField] protected GameObject m_display_complete;
    [SerializeField] protected GameObject m_display_incomplete;

    // Widget UIButton References
    [SerializeField] protected UIButton m_button_claim;
    [SerializeField] protected UIButton m_button_go;
    [SerializeField] protected UIButton m_button_skip;

    [SerializeField] protected UIButton m_button_skip_token;
    [SerializeField] protected UIButton m_button_watch;
    
    // Widget UILabel References
    [SerializeField] protected UILabel

    m_label_description,
    m_label_display_name,
    m_label_progress,

    m_label_skip_price,
    m_label_timer;

    [SerializeField] protected UISprite m_progress_bar;

    protected ScreenQuests m_screen_quests; //!< References the ScreenQuests instance. 

    /// <summary> The coroutine that claims the quest rewards. Only one exists at a time. </summary> 
    protected Coroutine m_coroutine_claim = null;
    /// <summary> The coroutine that skips the quest. Only one exists at a time. </summary> 
    protected Coroutine m_coroutine_complete = null;

    protected double m_seconds = 0;

    /// <summary> The the quest associated with this widget. </summary> 
    public QuestDefinition Quest { get; private set; }
    public string ResourceFilePath { get; set; }

    public bool IsComplete { get; private set; }
    public override ISortable Data { get { return Quest; } }

    /// <summary> Claims the quest rewards. </summary> 
    public virtual void on_claim_click()
    {
        // A second tap during a claim is ignored, so rewards can only be claimed once per
        // coroutine.
        if (m_coroutine_claim != null)
            return;

        m_coroutine_claim = StartCoroutine(claim_coroutine());
    }

    /// <summary> Restricts the player from claiming the quest rewards. </summary>
    public virtual void on_claim_unavailable_click()
    {
        var name = Localization.Format("PHRASE_CRATE", StringDefinitions.DISPLAY_NAMES_TIER_TYPE[QuestManager.TierTypeReward]);

        FlyoffManager.show_flyoff<FlyoffTextUp>(new Choreography.Options
        {
            ChoreographyOrigin = transform,
            Text = Localization.Format("DESCRIPTION_CLAIM_CRATE_BEFORE_COLLECTING", name)
        });
    }

    /// <summary> Takes the player to the quest location. </summary> 
    public virtual void on_go_click()
    {
        // Premium-currency quests open the Tapjoy offer flow instead of navigating to a quest
        // location.
        if (Quest.QuestType == QuestType.AcquireCurrencyPremium)
            m_screen_quests.on_tapjoy_click();
        else
            UIManager.navigate_to_quest(Quest);
    }

    /// <summary> Completes the quest through paying if possible, otherwise shows the not enough currency popup. </summary> 
    public virtual void on_skip_click()
    {
        // The skip price is checked before purchase; purchase itself only starts the skip
        // coroutine.
        if (PlayerResourceManager.has_amount(Quest.CompleteNowPrice))
            purchase();
        else
            PopupManager.show<PopupNotEnoughCurrencyPremium>(new object[] { this, Quest.CompleteNowPrice, UIShowSource.WidgetScrollableQuestButtonSkip });
    }

    public virtual void on_skip_token_click()
    {
        // A tap with no quest token does nothing, since refresh normally hides this button in that
        // case.
        if (PlayerResourceManager.has_amount(PlayerResourceType.TokenQuest, 1))
            purchase();
    }

    public virtual void on_watch_click()
    {
        m_screen_quests.on_watch_quest_click(Quest);
    }

    public virtual void fetch_seconds()
    {
        if (Quest != null)
            m_seconds = Quest.SecondsRemaining;
    }

    /// <summary> Populates the quest upon binding the data to the widget. </summary> 
    public override void populate(object data)
    {
        // A non-quest or null data object hides the row and returns early, leaving the old Quest
        // cleared.
        Quest = data as QuestDefinition;

        if (Quest == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        if (m_screen_quests == null)
            m_screen_quests = ScreenManager.get<ScreenQuests>();

        NGUITools.SetActive(gameObject, true);

        // Pooled widgets can be rebound mid-animation, so any running claim or skip from the
        // previous quest is stopped first, and the screen input it locked is released.
        if (m_coroutine_claim != null) StopCoroutine(m_coroutine_claim);
        if (m_coroutine_complete != null) StopCoroutine(m_coroutine_complete);
        if (m_coroutine_claim != null || m_coroutine_complete != null) m_screen_quests.enable_input(this);

        if (m_widget_star_rarity != null) m_widget_star_rarity.populate(Quest.QuestCategory);

        m_widget_points.populate(Quest.QuestPoints);
        m_widget_reward.populate(Quest.Reward as RewardPlayerResource);

        UIHelper.set_value(m_label_display_name, Quest.DisplayName);
        
        UIHelper.set_value(m_label_description, Quest.Description);

        UIHelper.set_value(m_label_skip_price, Quest.CompleteNowPrice.Amount);
        
        // Resetting coroutines after skipping quest and accessing previous quest.
        m_coroutine_claim = m_coroutine_complete= null;

        // Order matters: seconds are fetched before refresh_timer counts them down and shows them.
        fetch_seconds();
        refresh();
        refresh_timer();
    }

    /// <summary> Refreshes the progress bar and toggles display depending if the quest is complete or not. </summary> 
    public override void refresh()
    {
        // Skipped while a claim or skip animation runs, so the bar fill and buttons stay under the
        // coroutine's control.
        if (Quest == null || m_coroutine_claim != null || m_coroutine_complete != null)
            return;

        IsComplete = Quest.Progress >= Quest.Goal;

        NGUITools.SetActive(m_display_complete, IsComplete);
        NGUITools.SetActive(m_display_incomplete, !IsComplete);

        NGUITools.SetActive(m_button_go, Quest.QuestCategory != QuestCategory.Standard);
        // The token skip shows only when go is hidden, the quest is standard and at least one
        // quest token is held.
        NGUITools.SetActive(m_button_skip_token, !m_button_go.is_active() && Quest.QuestCategory == QuestCategory.Standard && PlayerResourceManager.has_amount(PlayerResourceType.TokenQuest, 1));
        // The paid skip is the fallback when neither go nor the token skip is shown.
        NGUITools.SetActive(m_button_skip, !m_button_go.is_active() && !m_button_skip_token.is_active() && Quest.QuestCategory == QuestCategory.Standard);

        if (m_button_claim != null)
            m_button_claim.IsAvailable = !QuestManager.IsRewardAvailable;

        UIHelper.set_progress(m_label_progress, Quest.Progress, Quest.Goal);
        
        // The goal is clamped to at least 1 so a zero goal cannot divide by zero; for example
        // progress 3 of goal 4 fills 0.75.
        m_progress_bar.fillAmount = (float)(Quest.Progress/System.Math.Max(1, Quest.Goal));

        Quest.cache_progress_seen();
    }

    public void refresh_timer()
    {
        if (m_seconds > 0)
        {
            // Subtracts half a second per call, so this is expected to be called every 0.5
            // seconds; for example 10 seconds reaches 0 after 20 calls.
            m_seconds -= 0.5;
            UIHelper.set_timer(m_label_timer, m_seconds);
        }
        
        else
            UIHelper.set_value(m_label_timer, string.Empty);
    }

    public virtual void return_to_pool(bool send_to_recycling = false)
    {
        NGUITools.SetActive(this, false);
        ResourceManager.return_to_pool(this, send_to_recycling);
    }

    /// <summary> Disables the skip buttons and starts the skip quest coroutine. </summary> 
    void purchase()
    {
        NGUITools.SetActive(m_button_skip, false);
        NGUITools.SetActive(m_button_skip_token, false);

        if (m_coroutine_complete != null)
            StopCoroutine(m_coroutine_complete);

        m_coroutine_complete = StartCoroutine(skip_quest_coroutine());
    }

    /// <summary> Refreshes the widget upon receiving new rewards. </summary> 
    void on_quests_reward_available_listener()
    {
        refresh();
    }

    /// <summary> Refreshes the widget upon claiming the reward. </summary> 
    void on_reward_claimed_listener(RewardBase reward)
    {
        refresh();
    }

    /// <summary> Coroutine that displays the rewards, adds the rewards, and enables input. </summary> 
    IEnumerator claim_coroutine()
    {
        // Screen input stays disabled until the flyoffs finish and the rewards are granted.
        m_screen_quests.disable_input(this);

        // Wait a frame due to refresh coroutine.
        yield return null;

        // Show flyoff for rewards.
        PlayerResourceDelta delta = Quest.QuestPoints;
        float delay = FlyoffManager.show_player_resource_flyoffs(this, delta, 0, m_widget_points.transform);
        
        RewardPlayerResource reward = Quest.Reward as RewardPlayerResource;

        if (reward != null)
            delay = Mathf.Max(delay, FlyoffManager.show_player_resource_flyoffs(this, reward.PlayerResourceDelta, 1, m_widget_reward.transform));

        // Waits for the longer of the points flyoff and the reward flyoff before granting
        // anything.
        yield return new WaitForSeconds(delay);

        // Give the rewards to player and remove the quest.
        Quest.claim_rewards();

        m_screen_quests.enable_input(this);

        m_coroutine_claim = null;
    }

    /// <summary> Coroutine that yields until the completion bar completely fills up, and removes the quest afterwards. </summary> 
    IEnumerator skip_quest_coroutine()
    {
        // Input stays disabled until the bar fills; OnDisable also re-enables it if the row is
        // hidden first.
        m_screen_quests.disable_input(this);

        // Wait a frame due to refresh coroutine.
        yield return null;

        // Skip quest and fill progress bar.
        Quest.skip();

        // The fill rate is m_progress_fill_speed per second; at the default 0.1, an empty bar
        // takes about 10 seconds.
        while (m_progress_bar.fillAmount < 1.0f)
        {
            yield return null;
            m_progress_bar.fillAmount += m_progress_fill_speed * Time.deltaTime;
        }
        
        SoundManager.play_sound(SoundType.UICheckBoxSlam, 0.0f);

        m_screen_quests.enable_input(this);

        m_coroutine_complete = null;

        // Called only after the coroutine field is cleared, otherwise refresh would return early.
        refresh();
    }

    #region Unity Functions

    void OnDisable()
    {
        PlayerResource.on_token_changed_event -= on_token_changed_listener;
        QuestManager.on_quests_reward_available_event -= on_quests_reward_available_listener;
        RewardBase.on_reward_claim_event -= on_reward_claimed_listener;

        // Unity stops coroutines on disable, so the handles are cleared here or later claims and
        // refreshes would stay blocked.
        m_coroutine_claim = null;
        m_coroutine_complete = null;

        if (m_screen_quests != null)
            m_screen_quests.enable_input(this);
    }

    void on_token_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (PlayerResourceManager.is_quest(player_resource.PlayerResourceType))
            refresh();
    }

    void OnEnable()
    {        
        // Subscribed only while enabled, paired with the unsubscription in OnDisable so pooled
        // rows don't collect handlers.
        PlayerResource.on_token_changed_event += on_token_changed_listener;
        QuestManager.on_quests_reward_available_event += on_quests_reward_available_listener;
        RewardBase.on_reward_claim_event += on_reward_claimed_listener;

        refresh();
    }
    #endregion
}
