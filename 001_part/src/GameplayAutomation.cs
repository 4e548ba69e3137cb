/*
 * Plays the game automatically in editor and debug builds by simulating taps through
 * UICamera.DebugTouch. A coroutine loop picks one target per pass in priority order: an active
 * tutorial, then a popup, then a non-map screen, and only then the map, where it also chooses
 * products to buy, resources to spend, toasts and HUD buttons. Static fields hold the shared plan:
 * the selected product and its variant, the selected player resource, fast-travel targets, and tap
 * timing. Event listeners update that plan as the game reacts: spending or purchases clear
 * selections and start cooldowns, and popups can pick new products. start registers the listeners
 * and launches the loop; stop, also triggered by application quit or a logged error, clears
 * IsActive so the loop ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton whose members are all static; the instance object only provides the GameObject that is
/// switched on while automation runs.
/// </summary>
public class GameplayAutomation : MonoBehaviourSingletonTycoon<GameplayAutomation>
{
    /// <summary>
    /// Weighted candidate for a player resource to spend, drawn from PLAYER_RESOURCE_WEIGHTS; its
    /// weight is 1 when spending it is currently useful and 0 otherwise.
    /// </summary>
    public class PlayerResourceSelection : IWeightedObject
    {
        public PlayerResourceSelection(PlayerResourceType player_resource_type)
        {
            PlayerResourceType = player_resource_type;
        }

        public PlayerResourceType PlayerResourceType
        {
            get;
            private set;
        }

        public int Weight
        {
            get;
            private set;
        }

        /// <summary>
        /// Weight is 0 whenever the held amount is exactly zero. Otherwise it is 1, unless the type
        /// has one of the cases below, which also require something to spend the resource on. For
        /// example, holding 3 crate keys with no affordable reward crate still gives 0. Types with
        /// no case, such as the gacha tokens, stay at 1 whenever any amount is held. The value only
        /// reflects the game state at the last call.
        /// </summary>
        public void cache_weight()
        {
            Weight = 0;
            if (PlayerResourceManager.get_amount(PlayerResourceType) == 0d) { return; }
            Weight = 1;
            switch (PlayerResourceType)
            {
                case PlayerResourceType.CrateKey: Weight = ProductManager.is_any_affordable<ProductRewardCrate>() ? 1 : 0; break;
                case PlayerResourceType.CurrencyGoldEmpire: Weight = BuildingManager.can_upgrade_anything_gilded() ? 1 : 0; break;
                case PlayerResourceType.CurrencyPrestigeA: Weight = PerkManager.is_perk_affordable(LineageType.Earth) ? 1 : 0; break;
                case PlayerResourceType.CurrencyPrestigeB: Weight = PerkManager.is_perk_affordable(LineageType.Space) ? 1 : 0; break;
                case PlayerResourceType.CurrencyPrestigeC: Weight = PerkManager.is_perk_affordable(LineageType.Jungle) ? 1 : 0; break;
                // Profit boost tokens count only while the active lineage still has boosts
                // remaining.
                case PlayerResourceType.TokenProfitBoost: Weight = ProfitBoostManager.get_num_tokens_remaining(KingdomManager.ActiveLineage) > 0 ? 1 : 0; break;
                // Quest tokens count only while total quest progress is below 1.
                case PlayerResourceType.TokenQuest: Weight = QuestManager.TotalProgressPercent < 1d ? 1 : 0; break;
            }
        }
    }

    /// <summary>
    /// Weighted candidate for a product type to buy. Variant is set later and is compared, after an
    /// int cast, with the tier or variant enums on shop and popup widgets to choose which button to
    /// press.
    /// </summary>
    public class ProductSelection : IWeightedObject
    {
        public ProductSelection(Type type)
        {
            Type = type;
            // -1 marks that no variant has been chosen yet; select_variant or select_iap overwrite
            // it.
            Variant = -1;
        }

        public Type Type
        {
            get;
            private set;
        }

        public int Variant
        {
            get;
            set;
        }

        public int Weight
        {
            get;
			private set;
        }

        /// <summary>
        /// Each listed type is only eligible while its feature is usable, for example premium
        /// currency only while fewer than 10000 are held. Types not listed, such as the gacha spin
        /// and soft currency shop products, always weigh 1.
        /// </summary>
        public void cache_weight()
        {
            Weight = 1;
            if (Type == typeof(ProductCurrencyGoldEmpire)) { Weight = GoldEmpireManager.IsAvailable ? 1 : 0; }
            else if (Type == typeof(ProductFestivalCrate)) { Weight = FestivalManager.FeatureState == FeatureState.Active ? 1 : 0; }
            else if (Type == typeof(ProductIAPCurrencyPremium)) { Weight = PlayerResourceManager.get_amount(PlayerResourceType.CurrencyPremium) < 10000d ? 1 : 0; }
            else if (Type == typeof(ProductRewardCrate)) { Weight = FacebookRewardManager.IsAvailable ? 1 : 0; }
            else if (Type == typeof(ProductShopAdvisor)) { Weight = AdvisorManager.NumAdvisorsUnlocked > 0 ? 1 : 0; }
            else if (Type == typeof(ProductShopCurrencyPrestige)) { Weight = Statistics.get_num_prestiges(KingdomManager.ActiveLineage) > 0 ? 1 : 0; }
            else if (Type == typeof(ProductShopMidasTap)) { Weight = TapManager.MidasTierCurrent < TapManager.MidasTierMax ? 1 : 0; }
        }
    }

    /// <summary>
    /// How long a simulated touch is held between Began and Ended when pressing a purchased
    /// building's info panel. Whole-second holds make up three of the five entries.
    /// </summary>
    private static readonly YieldInstruction[] CLICK_HOLD_YIELDS = new YieldInstruction[]
    {
        GameHelper.WAIT_FOR_HALF_SECOND,
        GameHelper.WAIT_FOR_SECOND,
        GameHelper.WAIT_FOR_SECOND,
        GameHelper.WAIT_FOR_SECOND,
        GameHelper.WAIT_FOR_SECONDS_02,
    };

    /// <summary>
    /// Loop condition for logic_coroutine. start sets it and stop clears it.
    /// </summary>
    public static bool IsActive
    {
        get;
        private set;
    }

    private const float DELAY_HEARTBEAT = 0.2f;
    private const float POLL_RATE = 0.2f;

    /// <summary>
    /// Cache of UIButton arrays found under each script, filled by get_buttons.
    /// </summary>
    private static Dictionary<MonoBehaviour, UIButton[]> s_buttons = new Dictionary<MonoBehaviour, UIButton[]>();

    /// <summary>
    /// Wait between the Began and Ended phases of each simulated tap. logic_coroutine resets it to
    /// a decisecond every pass, and widget_map_building_info_coroutine swaps in a longer hold.
    /// </summary>
    private static YieldInstruction s_yield_click = null;

    /// <summary>
    /// Armed by the popup and screen show listeners. ui_show_coroutine waits on it while a newly
    /// shown UI still has input disabled, then clears it, so only the first click after a show pays
    /// this wait.
    /// </summary>
    private static YieldInstruction s_yield_ui_show = null;

    /// <summary>
    /// Number of repeated taps made by the next button click. It is reset to 1 every loop pass and
    /// after every click, so a larger value set by screen_map_coroutine affects only one click.
    /// </summary>
    private static int s_click_count = 0;
    
    /// <summary>
    /// Seconds that must pass after a selected resource is spent before another resource may be
    /// chosen.
    /// </summary>
    private const float COOLDOWN_PLAYER_RESOURCE = 60f;
    /// <summary>
    /// Any of these notices being active makes hud_coroutine open the top menu.
    /// </summary>
    private static readonly NoticeType[] MENU_NOTICES = new NoticeType[]
    {
        NoticeType.Achievements,
        NoticeType.AdvisorGacha,
        NoticeType.GoldEmpire,
        NoticeType.Prestige,
        NoticeType.RewardCrate,
    };
    /// <summary>
    /// Candidates for select_player_resource_coroutine. Their weights come from
    /// PlayerResourceSelection.cache_weight.
    /// </summary>
    private static readonly PlayerResourceSelection[] PLAYER_RESOURCE_WEIGHTS = new PlayerResourceSelection[]
    {
        new PlayerResourceSelection(PlayerResourceType.CrateKey),
        new PlayerResourceSelection(PlayerResourceType.CurrencyGoldEmpire),
        new PlayerResourceSelection(PlayerResourceType.CurrencyPrestigeA),
        new PlayerResourceSelection(PlayerResourceType.CurrencyPrestigeB),
        new PlayerResourceSelection(PlayerResourceType.CurrencyPrestigeC),
        new PlayerResourceSelection(PlayerResourceType.TokenGachaBronze),
        new PlayerResourceSelection(PlayerResourceType.TokenGachaSilver),
        new PlayerResourceSelection(PlayerResourceType.TokenGachaGold),
        new PlayerResourceSelection(PlayerResourceType.TokenFortuneWheel),
        new PlayerResourceSelection(PlayerResourceType.TokenPrestige),
        new PlayerResourceSelection(PlayerResourceType.TokenProductCurrencySoft),
        new PlayerResourceSelection(PlayerResourceType.TokenProfitBoost),
        new PlayerResourceSelection(PlayerResourceType.TokenQuest),
        new PlayerResourceSelection(PlayerResourceType.TokenQuestRefresh),
    };
    /// <summary>
    /// Resource the automation is currently trying to spend, or null for none. The spend listener
    /// and the quests screen clear it.
    /// </summary>
    private static PlayerResourceSelection s_player_resource_selection = null;
    /// <summary>
    /// Main.CurrentTime at which the selected resource was last spent. It starts the
    /// COOLDOWN_PLAYER_RESOURCE window.
    /// </summary>
    private static double s_player_resource_time = 0d;

    /// <summary>
    /// Seconds after any purchase before select_purchase_coroutine draws a new product.
    /// </summary>
    private const float COOLDOWN_PRODUCT = 60f;
    /// <summary>
    /// Candidate product types. The entries are shared instances, so a Variant written by
    /// select&lt;T&gt; or select_variant stays on the array entry.
    /// </summary>
    private static readonly ProductSelection[] PRODUCT_WEIGHTS = new ProductSelection[]
    {
        new ProductSelection(typeof(ProductAdvisorGachaSpin)),
        new ProductSelection(typeof(ProductCurrencyGoldEmpire)),
        new ProductSelection(typeof(ProductFestivalCrate)),
        new ProductSelection(typeof(ProductIAPCurrencyPremium)),
        new ProductSelection(typeof(ProductRewardCrate)),
        new ProductSelection(typeof(ProductShopAdvisor)),
        new ProductSelection(typeof(ProductShopCurrencyPrestige)),
        new ProductSelection(typeof(ProductShopCurrencySoft)),
        new ProductSelection(typeof(ProductShopMidasTap)),
    };
    /// <summary>
    /// Checked together with s_product_selection by is_selected&lt;T&gt; and by the purchase
    /// listener, and cleared by the shop screen.
    /// </summary>
    private static ProductSelection s_iap_selection = null;
    /// <summary>
    /// Product the automation is currently steering toward. The popup and screen handlers match
    /// widgets against its Type and Variant and set it to null once they click a purchase, so the
    /// same product is not chased twice.
    /// </summary>
    private static ProductSelection s_product_selection = null;
    /// <summary>
    /// Main.CurrentTime of the most recent purchase of any product. It starts the COOLDOWN_PRODUCT
    /// window.
    /// </summary>
    private static double s_purchase_time = 0d;

    /// <summary>
    /// Kingdom that popup_fast_travel_coroutine should pick next. Invalid means none; the value is
    /// consumed when its widget is clicked.
    /// </summary>
    private static KingdomType s_kingdom_type_selection = KingdomType.Invalid;

    /// <summary>
    /// Lineage that popup_fast_travel_coroutine should pick next. It is handled before the kingdom
    /// target and consumed the same way.
    /// </summary>
    private static LineageType s_lineage_type_selection = LineageType.Invalid;

    private const float DELAY_POPUP_DISMISS = 1f;

    private const float DELAY_SCREEN_DISMISS = 1f;

    /// <summary>
    /// Seconds left to wait for a map scroll. While it is positive, logic_coroutine idles.
    /// go_to_kingdom_coroutine sets it to 10 and counts it down, and the scroll callback sets it to
    /// 0.
    /// </summary>
    private static float s_wait_for_map_timer = 0f;

    /// <summary>
    /// Because of the Conditional attributes, calls to start exist only in builds that define
    /// UNITY_EDITOR or DEBUG.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void start()
    {
        // A second call returns here, so only one logic loop runs at a time.
        if (IsActive) { return; }
        
        IsActive = true;

        // Raised for the whole automated session; stop lowers it again.
        IAPManager.DebugBypassIAP = true;

        // Awake leaves the object inactive, so it is switched on here before the loop is started.
        Data.gameObject.SetActive(true);

        add_listeners();

        start_coroutine(logic_coroutine());
    }

    /// <summary>
    /// Not conditional, so the quit and error listeners can call it in any build. Ending IsActive
    /// makes logic_coroutine exit at its next loop check.
    /// </summary>
    public static void stop()
    {
        IsActive = false;

        IAPManager.DebugBypassIAP = false;

        Data.gameObject.SetActive(false);

        remove_listeners();
    }

    public override void editor_validate()
    { }

    /// <summary>
    /// Removing first keeps a repeated call from subscribing any handler twice. Unsubscribing a
    /// handler that is not subscribed has no effect on a C# event.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();

        ErrorManager.on_error_enqueue_event += on_error_enqueue_listener;

        PlayerResource.on_crate_key_changed_event += on_player_resource_changed_listener;
        PlayerResource.on_currency_gold_empire_changed_event += on_player_resource_changed_listener;
        PlayerResource.on_currency_prestige_changed_event += on_player_resource_changed_listener;
        PlayerResource.on_token_changed_event += on_player_resource_changed_listener;

        PopupBase.on_popup_show_event += on_popup_show_listener;

        ProductBase.on_product_purchased_event += on_product_purchased_listener;

        ScreenBase.on_screen_show_event += on_screen_show_listener;

        SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
    }

    private static void remove_listeners()
    {
        ErrorManager.on_error_enqueue_event -= on_error_enqueue_listener;

        PlayerResource.on_crate_key_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_currency_gold_empire_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_currency_prestige_changed_event -= on_player_resource_changed_listener;
        PlayerResource.on_token_changed_event -= on_player_resource_changed_listener;

        PopupBase.on_popup_show_event -= on_popup_show_listener;

        ProductBase.on_product_purchased_event -= on_product_purchased_listener;

        ScreenBase.on_screen_show_event -= on_screen_show_listener;

        SessionManager.OnApplicationQuitEvent -= on_application_quit_listener;
    }

    /// <summary>
    /// Returns null for a null script. It reuses a cached array only when that array is non-empty;
    /// otherwise it scans all children again, inactive ones included. Tutorials are scanned on
    /// every call and never cached, while other scripts overwrite their cache entry each time they
    /// are scanned.
    /// </summary>
    private static UIButton[] get_buttons(MonoBehaviour script)
    {
        if (script == null) { return null; }

        UIButton[] buttons = null;

        if (s_buttons.TryGetValue(script, out buttons) && buttons.Length > 0)
        {
            return buttons;
        }

        buttons = script.GetComponentsInChildren<UIButton>(true);

        if (!(script is TutorialBase)) { s_buttons[script] = buttons; }

        return buttons;
    }

    /// <summary>
    /// Taps buttons under script. It first waits for the UI to settle, then polls up to about 5
    /// seconds for buttons to exist. It visits them in shuffled order and skips those that are off
    /// screen. Without an action, it taps every non-dismiss button. With an action, it taps only
    /// buttons bound to that action, optionally only those under a parent of the given type, and
    /// stops after the first available one. Finally, if use_dismiss is set and the UI is still
    /// showing half a second later, it taps the remembered dismiss button.
    /// </summary>
    private static IEnumerator click_button_coroutine(MonoBehaviour script, Action action = null, Type parent = null, bool use_dismiss = true)
    {
        // A non-null DebugTouch means a tap is still in progress, so the click is skipped rather
        // than overlapped.
        if (script == null || UICamera.DebugTouch != null) { yield break; }

        UIButton button_dismiss = null;
        UIBase ui_base = script as UIBase;

        yield return start_coroutine(ui_show_coroutine(ui_base));

        var buttons = get_buttons(script);

        // Polling in 0.1 second steps from 5 seconds gives roughly 50 attempts before giving up on
        // an empty button list.
        float button_timer = 5f;

        while (button_timer > 0f && (buttons == null || buttons.Length == 0))
        {
            if (script == null) { yield break; }

            yield return GameHelper.WAIT_FOR_DECISECOND;
            button_timer -= 0.1f;

            buttons = get_buttons(script);
        }

        // Only a null result aborts. An empty array falls through, and the loop below simply does
        // nothing.
        if (buttons == null) { yield break; }

        // Shuffling varies which of several matching buttons gets pressed.
        buttons.shuffle();
        
        for (int a = 0; a < buttons.Length; a++)
        {
            if (script == null) { yield break; }

            UIButton button = buttons[a];

            if (button == null || !button.IsOnScreen) { continue; }

            if (ui_base != null)
            {
                // Dismiss buttons are held back so that closing the UI happens last, and only
                // through the use_dismiss step below.
                if (UIHelper.has_action(button, ui_base.on_dismiss_click))
                {
                    button_dismiss = button;
                    
                    continue;
                }
            }

            if (action != null)
            {
                if (!UIHelper.has_action(button, action)) { continue; }

                if (parent != null)
                {
                    if (button.GetComponentInParent(parent) == null) { continue; }
                }

                // A matching button that is not yet available gets a half-second grace period
                // before it is checked again.
                if (!button.IsAvailable)
                {
                    yield return GameHelper.WAIT_FOR_HALF_SECOND;
                }

                if (button.IsAvailable)
                {
                    // After the first available matching button is tapped, the method returns,
                    // which also skips the dismiss step.
                    yield return start_coroutine(click_button_coroutine(button));

                    yield break;
                }
            }

            // Reached for every button when no action is given, and also for a matching button
            // that stayed unavailable after the grace period.
            yield return start_coroutine(click_button_coroutine(button));
        }

        if (ui_base == null || !use_dismiss) { yield break; }
        
        yield return GameHelper.WAIT_FOR_HALF_SECOND;

        if (ui_base != null && ui_base.IsShowing)
        {
            yield return start_coroutine(click_button_coroutine(button_dismiss));
        }
    }

    /// <summary>
    /// Taps one button by locating its collider's center on screen and feeding a simulated touch to
    /// UICamera. It returns without tapping for a null or inactive button, a tap already in
    /// progress, or a button with neither a BoxCollider2D nor a BoxCollider.
    /// </summary>
    private static IEnumerator click_button_coroutine(UIButton button)
    {
        if (button == null || UICamera.DebugTouch != null || !button.gameObject.activeInHierarchy) { yield break; }

        BoxCollider2D colldier_2D = button.gameObject.GetComponent<BoxCollider2D>();
        BoxCollider colldier_3D = null;

        // A 2D collider takes precedence; the 3D collider is only looked up when there is none.
        if (colldier_2D == null)
        {
            colldier_3D = button.gameObject.GetComponent<BoxCollider>();
        }

        if (colldier_2D == null && colldier_3D == null) { yield break; }

        // Map-layer buttons are projected through the 3D UI camera, UI-layer buttons through the
        // 2D UI camera, and anything else through Main.Camera.
        Camera camera = Main.Camera;
        int layer = button.gameObject.layer;

        if (layer == LayerDefinitions.Map || layer == LayerDefinitions.MapSelected)
        {
            camera = UIManager.Camera3D;
        }
        else if (layer == LayerDefinitions.UI)
        {
            camera = UIManager.Camera2D;
        }

        Vector3 screen_position_a = Vector3.zero;
        Vector3 screen_position_b = Vector3.zero;

        // Samples the screen position before and after a fixed update, up to 5 times, and stops
        // once two samples match. This avoids tapping a button that is still tweening or
        // scrolling. If it never settles, the last sample is used anyway.
        for (int a = 0; a < 5; a++)
        {
            // A collider destroyed during the yield compares equal to null in Unity, so the tap is
            // abandoned.
            if (colldier_2D == null && colldier_3D == null) { yield break; }

            screen_position_a = camera.WorldToScreenPoint(colldier_2D != null ? colldier_2D.bounds.center : colldier_3D.bounds.center);

            yield return GameHelper.WAIT_FOR_FIXED_UPDATE;

            if (colldier_2D == null && colldier_3D == null) { yield break; }

            screen_position_b = camera.WorldToScreenPoint(colldier_2D != null ? colldier_2D.bounds.center : colldier_3D.bounds.center);

            if (MathHelper.approximately(screen_position_a, screen_position_b)) { break; }
        }

        // Clamping keeps a partly off-screen button tappable. For example, a center at x = -12 on
        // a 1080-pixel-wide screen is tapped at x = 0.
        Vector2 touch_position = new Vector2(Mathf.Clamp(screen_position_b.x, 0f, Screen.width), Mathf.Clamp(screen_position_b.y, 0f, Screen.height));

        // With s_click_count = 4, taps are made for a = 0 to 3, with a decisecond gap after each
        // one except the last.
        for (int a = 0; a < s_click_count; a++)
        {
            // While this field is non-null, the other routines here treat a tap as in progress and
            // return early.
            UICamera.DebugTouch = new DebugTouch() { phase = TouchPhase.Began, position = touch_position };

            yield return s_yield_click;

            UICamera.DebugTouch.phase = TouchPhase.Ended;

            // Repeated taps stop as soon as a popup opens, so the remaining taps do not land on
            // it.
            if (a == s_click_count - 1 || PopupManager.is_any_active()) { break; }

            yield return GameHelper.WAIT_FOR_DECISECOND;
        }

        // Resetting to 1 limits a multi-tap request to this single button.
        s_click_count = 1;
    }

    /// <summary>
    /// Main loop. It yields one frame, resets the tap timing, then handles exactly one target by
    /// priority: the active tutorial, then the active popup, then any screen other than the map.
    /// Only when none of these is showing and no map scroll is pending does it run the map steps in
    /// order: product selection, resource selection, toasts, HUD, and map interaction.
    /// </summary>
    private static IEnumerator logic_coroutine()
    {
        while (IsActive)
        {
            yield return null;

            s_yield_click = GameHelper.WAIT_FOR_DECISECOND;
            s_click_count = 1;

            // Nothing is done while the debug menu is open or a previous tap has not finished.
            if (UIManager.IsDebugMenuOpen || UICamera.DebugTouch != null) { continue; }

            TutorialBase tutorial = TutorialManager.debug_get_active();

            if (tutorial != null)
            {
                // The tutorial's own buttons are tapped generically first, then tutorial_coroutine
                // handles the building or socket it focuses on.
                yield return start_coroutine(click_button_coroutine(tutorial));

                yield return start_coroutine(tutorial_coroutine(tutorial));

                continue;
            }

            PopupBase popup = PopupManager.get_active();

            if (popup != null)
            {
                yield return start_coroutine(popup_coroutine(popup));

                continue;
            }

            ScreenBase screen = ScreenManager.get_active();

            if (screen != null && !(screen is ScreenMap))
            {
                yield return start_coroutine(screen_coroutine(screen));

                continue;
            }

            ScreenMap screen_map = ScreenManager.get<ScreenMap>();

            // Without a map screen there is nothing left to automate on this pass.
            if (screen_map == null) { continue; }

            // Waits in one-second steps while a scroll started by go_to_kingdom_coroutine is still
            // running or the map's scroll view has not settled.
            if (s_wait_for_map_timer > 0f || screen_map.IsScrollableDirty)
            {
                yield return GameHelper.WAIT_FOR_SECOND;

                continue;
            }

            // Purchase selection runs before resource selection because
            // select_player_resource_coroutine does nothing while a product is selected.
            // hud_coroutine then opens the shop or menu that the selection needs.
            yield return start_coroutine(select_purchase_coroutine());

            yield return start_coroutine(select_player_resource_coroutine());

            yield return start_coroutine(toast_coroutine());

            yield return start_coroutine(hud_coroutine());

            yield return start_coroutine(screen_map_coroutine(screen_map));
        }
    }

    /// <summary>
    /// Delays the first click after a popup or screen show. Each step it waits on s_yield_ui_show
    /// and keeps waiting while the UI is still showing, still the topmost tutorial or popup, and
    /// has input disabled. When no wait is armed, the body runs once without yielding. Clearing
    /// s_yield_ui_show at the end means later clicks on the same UI do not wait.
    /// </summary>
    private static IEnumerator ui_show_coroutine(UIBase ui_base)
    {
        if (ui_base == null) { s_yield_ui_show = null; yield break; }

        do
        {
            if (s_yield_ui_show != null) { yield return s_yield_ui_show; }

            if (ui_base == null || !ui_base.IsShowing) { break; }

            TutorialBase tutorial = TutorialManager.debug_get_active();

            if (tutorial != null && ui_base != tutorial) { break; }

            PopupBase popup = PopupManager.get_active();

            if (popup != null && ui_base != popup) { break; }
        }
        while (s_yield_ui_show != null && ui_base.IsInputDisabled);
        
        s_yield_ui_show = null;
    }

    private static void on_application_quit_listener()
    {
        stop();
    }

    /// <summary>
    /// Any logged error that is not a Warning or plain Log, such as an Error, Assert or Exception,
    /// ends the automation.
    /// </summary>
    private static void on_error_enqueue_listener(ErrorManager.Error error)
    {
        if (error.LogType == LogType.Warning || error.LogType == LogType.Log) { return; }
        
        stop();
    }
    
    protected override void Awake()
    {
        base.Awake();

        // The object stays inactive until start switches it on.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the shop from the bottom HUD when a shop product or premium currency is selected.
    /// Otherwise it opens the top menu when a product reached through the menu is selected or one
    /// of MENU_NOTICES is active. It does nothing if neither applies.
    /// </summary>
    private static IEnumerator hud_coroutine()
    {
        if (UICamera.DebugTouch != null) { yield break; }

        if (is_selected<ProductShop>() || is_selected<ProductIAPCurrencyPremium>())
        {
            yield return start_coroutine(click_button_coroutine(UIManager.HUDBottom, UIManager.HUDBottom.on_shop_click));

            yield break;
        }

        bool is_menu_relevant = is_selected<ProductAdvisorGachaSpin>() ||
                                is_selected<ProductCurrencyGoldEmpire>() ||
                                is_selected<ProductRewardCrate>();

        // The loop condition stops scanning as soon as one active notice has been found.
        for (int a = 0; a < MENU_NOTICES.Length && !is_menu_relevant; a++)
        {
            if (NoticeManager.is_active(MENU_NOTICES[a]))
            {
                is_menu_relevant = true;
            }
        }

        if (is_menu_relevant)
        {
            yield return start_coroutine(click_button_coroutine(UIManager.HUDTop, UIManager.HUDTop.on_menu_click));

            yield break;
        }
    }

    /// <summary>
    /// Taps at most one toast per pass, checking sides in the order left, right, bottom. Toasts
    /// that are mid-tween are skipped. The left lucky-event timer toast is never tapped, and the
    /// bottom toast is tapped only when a festival crate is selected or a tournament reward is
    /// waiting to be claimed.
    /// </summary>
    private static IEnumerator toast_coroutine()
    {
        if (UICamera.DebugTouch != null) { yield break; }

        ToastBase toast = UIManager.Toaster.get_toast_active(Toaster.Side.Left);

        if (toast != null && !toast.IsTweening && !(toast is ToastLuckyEventTimer))
        {
            yield return start_coroutine(click_button_coroutine(toast, toast.on_click));

            yield break;
        }

        toast = UIManager.Toaster.get_toast_active(Toaster.Side.Right);

        if (toast != null && !toast.IsTweening)
        {
            yield return start_coroutine(click_button_coroutine(toast, toast.on_click));

            yield break;
        }

        toast = UIManager.Toaster.get_toast_active(Toaster.Side.Bottom);

        if (toast != null && !toast.IsTweening)
        {
            if (is_selected<ProductFestivalCrate>() ||
                TournamentManager.get_unclaimed_reward() != null)
            {
                yield return start_coroutine(click_button_coroutine(toast, toast.on_click));

                yield break;
            }
        }
    }

    /// <summary>
    /// False whenever no resource is selected.
    /// </summary>
    private static bool is_selected(PlayerResourceType player_resource_type)
    {
        if (s_player_resource_selection == null) { return false; }

        return s_player_resource_selection.PlayerResourceType == player_resource_type;
    }

    /// <summary>
    /// Draws a weighted resource to pursue. Nothing is drawn while a product is selected or within
    /// 60 seconds of the last spend of a selected resource; for example, a spend at t = 100 allows
    /// the next draw from t = 160. Past the cooldown, a new entry is drawn on every call and
    /// replaces the current one.
    /// </summary>
    private static IEnumerator select_player_resource_coroutine()
    {
        if (s_product_selection != null) { yield break; }

        if (Main.CurrentTime - s_player_resource_time < COOLDOWN_PLAYER_RESOURCE) { yield break; }

        s_player_resource_selection = PLAYER_RESOURCE_WEIGHTS.get_random_weighted_entry();
    }

    /// <summary>
    /// Only a change with delta of zero or less, on the selected resource's type, counts as
    /// spending it. That clears the selection and restarts the resource cooldown.
    /// </summary>
    private static void on_player_resource_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (delta > 0d || s_player_resource_selection == null) { return; }

        if (player_resource.PlayerResourceType != s_player_resource_selection.PlayerResourceType) { return; }

        s_player_resource_time = Main.CurrentTime;

        s_player_resource_selection = null;
    }

    /// <summary>
    /// Chooses the button to press for each popup type. The type checks run in order and the first
    /// match wins. Any popup type not listed is dismissed.
    /// </summary>
    private static IEnumerator popup_coroutine(PopupBase popup)
    {
        if (popup == null || UICamera.DebugTouch != null) { yield break; }

        if (popup is PopupAdvisorGacha) { yield return start_coroutine(popup_advisor_gacha_coroutine(popup as PopupAdvisorGacha)); }
        else if (popup is PopupConfirmation) { PopupConfirmation popup_confirmation = popup as PopupConfirmation; yield return start_coroutine(click_button_coroutine(popup_confirmation, popup_confirmation.on_confirm_click)); }
        else if (popup is PopupConfirmationPremium) { PopupConfirmationPremium popup_confirmation = popup as PopupConfirmationPremium; yield return start_coroutine(click_button_coroutine(popup_confirmation, popup_confirmation.on_confirm_click)); }
        else if (popup is PopupCrateKey) { PopupCrateKey popup_crate_key = popup as PopupCrateKey; yield return start_coroutine(click_button_coroutine(popup_crate_key, popup_crate_key.on_decline_click)); }
        else if (popup is PopupCurrencyGoldEmpireOffer) { yield return start_coroutine(popup_currency_gold_empire_offer_coroutine(popup as PopupCurrencyGoldEmpireOffer)); }
        else if (popup is PopupDailyGift) { PopupDailyGift popup_daily_gift = popup as PopupDailyGift; yield return start_coroutine(click_button_coroutine(popup_daily_gift, popup_daily_gift.on_collect_click)); }
        else if (popup is PopupFastTravel) { yield return start_coroutine(popup_fast_travel_coroutine(popup as PopupFastTravel)); }
        else if (popup is PopupFestivalCrates) { yield return start_coroutine(popup_festival_crates_coroutine(popup as PopupFestivalCrates)); }
        else if (popup is PopupLuckyEvent) { PopupLuckyEvent popup_lucky_event = popup as PopupLuckyEvent; yield return start_coroutine(click_button_coroutine(popup_lucky_event, popup_lucky_event.on_accept_click)); }
        else if (popup is PopupMidasTap) { PopupMidasTap popup_midas_tap = popup as PopupMidasTap; yield return start_coroutine(click_button_coroutine(popup_midas_tap, popup_midas_tap.on_purchase_click)); }
        else if (popup is PopupNotEnoughCurrencyPremium) { PopupNotEnoughCurrencyPremium popup_not_enough = popup as PopupNotEnoughCurrencyPremium; yield return start_coroutine(click_button_coroutine(popup_not_enough, popup_not_enough.on_get_premium_click)); }
        else if (popup is PopupNotEnoughCurrencySoft) { PopupNotEnoughCurrencySoft popup_not_enough = popup as PopupNotEnoughCurrencySoft; yield return start_coroutine(click_button_coroutine(popup_not_enough, popup_not_enough.on_dismiss_click)); }
        else if (popup is PopupNotificationsEnabled) { PopupNotificationsEnabled popup_notification = popup as PopupNotificationsEnabled; yield return start_coroutine(click_button_coroutine(popup_notification, popup_notification.on_collect_click)); }
        else if (popup is PopupNotificationsReminder) { PopupNotificationsReminder popup_notification = popup as PopupNotificationsReminder; yield return start_coroutine(click_button_coroutine(popup_notification, popup_notification.on_confirm_click)); }
        else if (popup is PopupOfflineIncome) { PopupOfflineIncome popup_offline = popup as PopupOfflineIncome; yield return start_coroutine(click_button_coroutine(popup_offline, popup_offline.on_collect_click)); }
        else if (popup is PopupPrestigeConfirmation) 
        {
            PopupPrestigeConfirmation popup_prestige = popup as PopupPrestigeConfirmation;

            // Prestige is claimed with premium currency when the player can afford the premium
            // price; otherwise it is claimed with a reset.
            if (PlayerResourceManager.has_amount(PlayerManager.PremiumPrestigePrice))
            {
                yield return start_coroutine(click_button_coroutine(popup_prestige, popup_prestige.on_claim_with_premium_currency));
            }
            else
            {
                yield return start_coroutine(click_button_coroutine(popup_prestige, popup_prestige.on_claim_and_reset));
            }
        }
        else if (popup is PopupProductPack)
        {
            // The purchase is limited to buttons inside a WidgetProductPack, then the popup is
            // dismissed in a separate click.
            var widget = popup.GetComponentInChildren<WidgetProductPack>(true);

            yield return start_coroutine(click_button_coroutine(popup, widget.on_purchase_click, typeof(WidgetProductPack)));

            yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click));
        }
        else if (popup is PopupProfitBoost) { PopupProfitBoost popup_profit = popup as PopupProfitBoost; yield return start_coroutine(click_button_coroutine(popup_profit, popup_profit.on_purchase_click)); }
        else if (popup is PopupReward) { PopupReward popup_reward = popup as PopupReward; yield return start_coroutine(click_button_coroutine(popup_reward, popup_reward.on_claim_click)); }
        else if (popup is PopupRewardVault) { PopupRewardVault popup_reward_vault = popup as PopupRewardVault; yield return start_coroutine(click_button_coroutine(popup_reward_vault, popup_reward_vault.on_collect_click)); yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click)); }
        else if (popup is PopupTapMultiplier) { PopupTapMultiplier popup_tap_multiplier = popup as PopupTapMultiplier; yield return start_coroutine(click_button_coroutine(popup_tap_multiplier, popup_tap_multiplier.on_purchase_click)); }
        else if (popup is PopupVideoVIP) 
        { 
            // The video is watched first, then the reward is claimed, as two separate clicks.
            PopupVideoVIP popup_vip = popup as PopupVideoVIP;
        
            yield return start_coroutine(click_button_coroutine(popup_vip, popup_vip.on_watch_video_click));
            
            yield return start_coroutine(click_button_coroutine(popup_vip, popup_vip.on_claim_click));
        }
        else { yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click)); }
    }

    /// <summary>
    /// Goes through the gacha widgets in sorted order and buys the first one that is a free
    /// time-based spin (no seconds remaining), is priced in gacha tokens, or matches the selected
    /// tier variant. Since &amp;&amp; binds tighter than ||, the first test reads as IsTimeBased
    /// &amp;&amp; SecondsRemaining &lt;= 0. If no widget qualifies, the popup is dismissed.
    /// </summary>
    private static IEnumerator popup_advisor_gacha_coroutine(PopupAdvisorGacha popup)
    {
        if (popup == null || UICamera.DebugTouch != null) { yield break; }
        
        WidgetProductAdvisorGachaSpin[] widgets = GameHelper.get_sorted_component_list<WidgetProductAdvisorGachaSpin>(popup);

        for (int a = 0; a < widgets.Length; a++)
        {
            WidgetProductAdvisorGachaSpin widget = widgets[a];
            ProductAdvisorGachaSpin product = widget.Product;

            if (product.IsTimeBased && product.SecondsRemaining <= 0d ||
                PlayerResourceManager.is_token_gacha(product.Price.PlayerResourceType) ||
                (is_selected<ProductAdvisorGachaSpin>() && (int)product.TierType == s_product_selection.Variant))
            {
                yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click));

                yield break;
            }
        }

        yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click));
    }

    /// <summary>
    /// With a gold empire product selected, it buys the widget whose ProductVariant equals the
    /// selected Variant. With premium currency selected, it presses the IAP widget instead.
    /// Otherwise, including a gold empire selection with no matching variant, the selection is
    /// dropped and the popup dismissed.
    /// </summary>
    private static IEnumerator popup_currency_gold_empire_offer_coroutine(PopupCurrencyGoldEmpireOffer popup)
    {
        if (popup == null || UICamera.DebugTouch != null) { yield break; }

        var widgets = GameHelper.get_sorted_component_list<WidgetProductPlayerResource>(popup);

        if (is_selected<ProductCurrencyGoldEmpire>())
        {
            for (int a = 0; a < widgets.Length; a++)
            {
                WidgetProductPlayerResource widget = widgets[a];
                ProductCurrencyGoldEmpire product = widget.Product as ProductCurrencyGoldEmpire;

                if ((int)product.ProductVariant != s_product_selection.Variant) { continue; }

                // The selection is cleared before the click, so a failed purchase does not keep
                // this popup looping on the same variant.
                s_product_selection = null;

                yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click));

                yield break;
            }
        }

        if (is_selected<ProductIAPCurrencyPremium>())
        {
            var widget = popup.GetComponentInChildren<WidgetProductIAP>(true);

            yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click));

            yield break;
        }

        s_product_selection = null;

        yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click));
    }

    /// <summary>
    /// Picks the lineage target first, then the kingdom target. Each target is reset to Invalid
    /// before its widget is clicked, so it is used only once. With no target, or no widget matching
    /// it, the popup is dismissed.
    /// </summary>
    private static IEnumerator popup_fast_travel_coroutine(PopupFastTravel popup)
    {
        if (popup == null || UICamera.DebugTouch != null) { yield break; }

        if (s_lineage_type_selection != LineageType.Invalid)
        {
            var widgets = popup.GetComponentsInChildren<WidgetFastTravelLineage>(true);

            foreach (WidgetFastTravelLineage widget in widgets)
            {
                if (widget.LineageType != s_lineage_type_selection) { continue; }

                s_lineage_type_selection = LineageType.Invalid;

                yield return start_coroutine(click_button_coroutine(widget, widget.on_click, typeof(WidgetFastTravelKingdom)));

                yield break;
            }
        }

        if (s_kingdom_type_selection != KingdomType.Invalid)
        {
            var widgets = popup.GetComponentsInChildren<WidgetFastTravelKingdom>(true);

            foreach (WidgetFastTravelKingdom widget in widgets)
            {
                if (widget.KingdomType != s_kingdom_type_selection) { continue; }

                s_kingdom_type_selection = KingdomType.Invalid;

                yield return start_coroutine(click_button_coroutine(widget, widget.on_click, typeof(WidgetFastTravelKingdom)));

                yield break;
            }
        }

        yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click));
    }

    /// <summary>
    /// With premium currency selected, it presses the pack purchase button inside a
    /// WidgetProductIAP. With a festival crate selected, it buys the crate whose tier equals the
    /// selected Variant. Otherwise, or when nothing matches, it dismisses the popup.
    /// </summary>
    private static IEnumerator popup_festival_crates_coroutine(PopupFestivalCrates popup)
    {
        if (popup == null || UICamera.DebugTouch != null) { yield break; }

        if (is_selected<ProductIAPCurrencyPremium>())
        {
            var widget = popup.GetComponentInChildren<WidgetProductPack>(true);
            
            yield return start_coroutine(click_button_coroutine(popup, widget.on_purchase_click, typeof(WidgetProductIAP)));
            
            yield break;
        }

        if (is_selected<ProductFestivalCrate>())
        {
            var widgets = popup.GetComponentsInChildren<WidgetProductFestivalCrate>(true);

            foreach (WidgetProductFestivalCrate widget in widgets)
            {
                ProductFestivalCrate product = widget.Product;

                // Unlike the other handlers, the festival crate selection is not cleared here; the
                // purchase listener clears it once the purchase goes through.
                if (product == null || (int)product.TierType != s_product_selection.Variant) { continue; }

                yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, typeof(WidgetProductFestivalCrate)));

                yield break;
            }
        }

        yield return start_coroutine(click_button_coroutine(popup, popup.on_dismiss_click));
    }

    /// <summary>
    /// Every popup arms the first-click wait. A missing-crate-key popup drops a reward crate goal.
    /// A missing-premium popup switches the goal to a premium currency purchase. A gold empire
    /// offer shown while nothing gilded can be upgraded makes buying gold empire currency the goal.
    /// </summary>
    private static void on_popup_show_listener(PopupBase popup)
    {
        s_yield_ui_show = GameHelper.WAIT_FOR_DECISECOND;

        if (popup is PopupNotEnoughCrateKey && is_selected<ProductRewardCrate>())
        {
            s_product_selection = null;
        }

        if (popup is PopupNotEnoughCurrencyPremium)
        {
            select_iap();
        }

        if (popup is PopupCurrencyGoldEmpireOffer && !BuildingManager.can_upgrade_anything_gilded())
        {
            select<ProductCurrencyGoldEmpire>();
        }
    }

    /// <summary>
    /// True when either selection's type equals T or derives from T. This lets a base type such as
    /// ProductShop match any of its subclasses.
    /// </summary>
    private static bool is_selected<T>() where T : ProductBase
    {
        if (s_iap_selection == null && s_product_selection == null) { return false; }

        Type type = typeof(T);

        if (s_iap_selection != null)
        {
            if (s_iap_selection.Type == type || s_iap_selection.Type.IsSubclassOf(type)) { return true; }
        }

        if (s_product_selection != null)
        {
            if (s_product_selection.Type == type || s_product_selection.Type.IsSubclassOf(type)) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Selects the first PRODUCT_WEIGHTS entry whose type equals or derives from T. If none
    /// matches, the current selection is left as it was. select_variant then runs on whatever
    /// selection is current.
    /// </summary>
    private static void select<T>() where T : ProductBase
    {
        Type type = typeof(T);

        for (int a = 0; a < PRODUCT_WEIGHTS.Length; a++)
        {
            ProductSelection product_selection = PRODUCT_WEIGHTS[a];

            if (product_selection.Type == type || product_selection.Type.IsSubclassOf(type))
            {
                s_product_selection = product_selection;

                break;
            }
        }

        select_variant();
    }

    /// <summary>
    /// Builds a fresh selection rather than reusing the shared array entry. Unity's integer
    /// Random.Range excludes its maximum, so Variant is 1 to 7.
    /// </summary>
    private static void select_iap()
    {
        s_product_selection = new ProductSelection(typeof(ProductIAPCurrencyPremium));

        s_product_selection.Variant = UnityEngine.Random.Range(1, 8);
    }

    /// <summary>
    /// Rolls a random variant for the selected type. The integer Random.Range excludes its maximum;
    /// for example, gold empire gets 1 or 2 and the shop advisor gets 40 or 41. Types not listed
    /// keep the Variant already stored on their shared entry.
    /// </summary>
    private static void select_variant()
    {
        if (s_product_selection == null) { return; }

        if (s_product_selection.Type == typeof(ProductAdvisorGachaSpin))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(1, 2);
        }

        if (s_product_selection.Type == typeof(ProductCurrencyGoldEmpire))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(1, 3);
        }

        if (s_product_selection.Type == typeof(ProductFestivalCrate))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(0, 2);
        }

        if (s_product_selection.Type == typeof(ProductIAPCurrencyPremium))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(1, 8);
        }

        if (s_product_selection.Type == typeof(ProductRewardCrate))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(0, 2);
        }

        if (s_product_selection.Type == typeof(ProductShopAdvisor))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(40, 42);
        }

        if (s_product_selection.Type == typeof(ProductShopCurrencySoft))
        {
            s_product_selection.Variant = UnityEngine.Random.Range(10, 11);
        }
    }

    /// <summary>
    /// Nothing is drawn while a product is already selected, before the player has made any
    /// purchase (LastPurchaseTime is 0), or within 60 seconds of the last purchase.
    /// </summary>
    private static IEnumerator select_purchase_coroutine()
    {
        if (s_product_selection != null || ProductManager.LastPurchaseTime == 0d) { yield break; }

        if (Main.CurrentTime - s_purchase_time < COOLDOWN_PRODUCT) { yield break; }

        s_product_selection = PRODUCT_WEIGHTS.get_random_weighted_entry();

        select_variant();
    }

    /// <summary>
    /// Every purchase restarts the product cooldown, even one that was not selected. A selection is
    /// cleared when its type equals or derives from the purchased product's type; only the first
    /// match is cleared.
    /// </summary>
    private static void on_product_purchased_listener(ProductBase product, ProductSource source)
    {
        s_purchase_time = Main.CurrentTime;

        if (s_iap_selection == null && s_product_selection == null) { return; }

        Type type = product.GetType();

        if (s_iap_selection != null)
        {
            if (s_iap_selection.Type == type || s_iap_selection.Type.IsSubclassOf(type)) { s_iap_selection = null; return; }
        }

        if (s_product_selection != null)
        {
            if (s_product_selection.Type == type || s_product_selection.Type.IsSubclassOf(type)) { s_product_selection = null; return; }
        }
    }
    
    /// <summary>
    /// Travels to a kingdom in one of two ways. With fast travel requested and available, it
    /// records the target and taps the HUD fast travel button; popup_fast_travel_coroutine later
    /// chooses the kingdom. Otherwise it scrolls the map and waits until the scroll callback fires,
    /// the screen hides, or the 10-second timer runs out after about 100 polls of 0.1 seconds.
    /// </summary>
    private static IEnumerator go_to_kingdom_coroutine(ScreenMap screen, KingdomType kingdom_type, bool use_fast_travel)
    {
        if (kingdom_type == KingdomType.Invalid || screen == null || screen.IsScrollableDirty || UICamera.DebugTouch != null) { yield break; }

        if (use_fast_travel && PopupFastTravel.IsAvailable)
        {
            s_kingdom_type_selection = kingdom_type;

            yield return start_coroutine(click_button_coroutine(UIManager.HUDBottom, UIManager.HUDBottom.on_fast_travel_click));
        }
        else
        {
            s_wait_for_map_timer = 10f;

            screen.scroll_to_socket(kingdom_type, delegate ()
            {
                s_wait_for_map_timer = 0f;
            });

            yield return UIManager.WAIT_FOR_UI_REFRESH;

            while (s_wait_for_map_timer > 0f)
            {
                yield return GameHelper.WAIT_FOR_DECISECOND;

                s_wait_for_map_timer -= 0.1f;

                if (!screen.IsShowing) { s_wait_for_map_timer = 0f; }
            }
        }
    }

    /// <summary>
    /// Reaches a lineage only through fast travel. It records the target and opens the popup, and
    /// does nothing when fast travel is unavailable.
    /// </summary>
    private static IEnumerator go_to_lineage_coroutine(ScreenMap screen, LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid || screen == null || UICamera.DebugTouch != null) { yield break; }

        if (PopupFastTravel.IsAvailable)
        {
            s_lineage_type_selection = lineage_type;

            yield return start_coroutine(click_button_coroutine(UIManager.HUDBottom, UIManager.HUDBottom.on_fast_travel_click));
        }
    }

    /// <summary>
    /// Chooses the action for each full-screen UI other than the map. The type checks run in order;
    /// any screen not listed is dismissed.
    /// </summary>
    private static IEnumerator screen_coroutine(ScreenBase screen)
    {
        if (screen == null || screen is ScreenMap || UICamera.DebugTouch != null) { yield break; }

        if (screen is ScreenAchievements)
        {
            var widget = screen.GetComponentInChildren<WidgetScrollableAchievement>(true);

            yield return start_coroutine(click_button_coroutine(screen, widget.on_click, typeof(WidgetScrollableAchievement)));
        }
        else if (screen is ScreenAdvisorGachaSpin)
        {
            ScreenAdvisorGachaSpin screen_advisor = screen as ScreenAdvisorGachaSpin;

            yield return start_coroutine(click_button_coroutine(screen, screen_advisor.on_reveal_click));
        }
        else if (screen is ScreenFestivalLauncher)
        {
            yield return start_coroutine(screen_festival_launcher_coroutine(screen as ScreenFestivalLauncher));
        }
        else if (screen is ScreenFestivalObjectives)
        {
            yield return start_coroutine(screen_festival_objectives_coroutine(screen as ScreenFestivalObjectives));
        }
        else if (screen is ScreenFortuneWheel)
        {
            ScreenFortuneWheel screen_fortune_wheel = screen as ScreenFortuneWheel;

            // The video button is pressed with dismissal off, so the screen stays open for the
            // spin click that follows.
            yield return start_coroutine(click_button_coroutine(screen, screen_fortune_wheel.on_watch_video_click, null, false));
            yield return start_coroutine(click_button_coroutine(screen, screen_fortune_wheel.on_spin_click));
        }
        else if (screen is ScreenGoldEmpire)
        {
            yield return start_coroutine(screen_gold_empire_coroutine(screen as ScreenGoldEmpire));
        }
        else if (screen is ScreenMenu)
        {
            yield return start_coroutine(screen_menu_coroutine(screen as ScreenMenu));
        }
        else if (screen is ScreenPrestige)
        {
            // A perk is bought when one is affordable in the active lineage. Otherwise the screen
            // prestiges if the prestige notice is active, and is dismissed if not.
            var widget_perk = screen.GetComponentInChildren<WidgetScrollablePerk>(true);

            if (PerkManager.is_perk_affordable(KingdomManager.ActiveLineage))
            {
                yield return start_coroutine(click_button_coroutine(screen, widget_perk.on_click, typeof(WidgetScrollablePerk)));
            }
            else
            {
                ScreenPrestige screen_prestige = screen as ScreenPrestige;

                if (NoticeManager.is_active(NoticeType.Prestige))
                {
                    yield return start_coroutine(click_button_coroutine(screen, screen_prestige.on_prestige_click));

                    yield break;
                }

                yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click));
            }
        }
        else if (screen is ScreenQuests)
        {
            yield return start_coroutine(screen_quest_coroutine(screen as ScreenQuests));
        }
        else if (screen is ScreenRewardCrates)
        {
            yield return start_coroutine(screen_reward_crates_coroutine(screen as ScreenRewardCrates));
        }
        else if (screen is ScreenTournamentRewards)
        {
            var widget = screen.GetComponentInChildren<WidgetTournamentReward>(true);

            yield return start_coroutine(click_button_coroutine(screen, widget.on_claim_click, typeof(WidgetTournamentReward)));
        }
        else if (screen is ScreenShop)
        {
	        yield return start_coroutine(screen_shop_coroutine(screen as ScreenShop));
        }
        else { yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click)); }
    }

    /// <summary>
    /// Goes to the festival currency when a festival crate is the goal; otherwise opens the
    /// festival objectives.
    /// </summary>
    private static IEnumerator screen_festival_launcher_coroutine(ScreenFestivalLauncher screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        if (is_selected<ProductFestivalCrate>())
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_currency_festival_click));

            yield break;
        }

        yield return start_coroutine(click_button_coroutine(screen, screen.on_festival_objectives_click));
    }

    /// <summary>
    /// With a festival crate selected, it goes to the festival currency. Otherwise it watches a
    /// video, claims a sub-objective, then claims an objective. The first two clicks keep the
    /// screen open, and only the last one may dismiss it.
    /// </summary>
    private static IEnumerator screen_festival_objectives_coroutine(ScreenFestivalObjectives screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        if (is_selected<ProductFestivalCrate>())
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_currency_festival_click));

            yield break;
        }

        yield return start_coroutine(click_button_coroutine(screen, screen.on_watch_video_click, null, false));

        WidgetFestivalSubObjective widget_sub = screen.GetComponentInChildren<WidgetFestivalSubObjective>(true);

        yield return start_coroutine(click_button_coroutine(screen, widget_sub.on_claim_click, typeof(WidgetFestivalSubObjective), false));

        WidgetScrollableFestivalObjective widget = screen.GetComponentInChildren<WidgetScrollableFestivalObjective>(true);

        yield return start_coroutine(click_button_coroutine(screen, widget.on_claim_click, typeof(WidgetScrollableFestivalObjective)));
    }

    /// <summary>
    /// Scrolls to an affordable entry and waits a second for the list to settle. It upgrades a
    /// franchise when gold empire currency is the goal or any gilded upgrade is possible, keeping
    /// the screen open, and then claims the kingdom advisor reward, which may dismiss the screen.
    /// </summary>
    private static IEnumerator screen_gold_empire_coroutine(ScreenGoldEmpire screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        yield return screen.scroll_to_affordable();

        yield return GameHelper.WAIT_FOR_SECOND;

        if (is_selected(PlayerResourceType.CurrencyGoldEmpire) || BuildingManager.can_upgrade_anything_gilded())
        {
            var widget_franchise = screen.GetComponentInChildren<WidgetGoldEmpireFranchise>(true);

            yield return start_coroutine(click_button_coroutine(screen, widget_franchise.on_upgrade_click, typeof(WidgetGoldEmpireFranchise), false));
        }

        var widget = screen.GetComponentInChildren<WidgetScrollableGoldEmpireKingdom>(true);
        
        yield return start_coroutine(click_button_coroutine(screen, widget.on_advisor_claim_click, typeof(WidgetScrollableGoldEmpireKingdom)));
    }

    /// <summary>
    /// Works the map around an upgradable socket. If the socket is on screen, it opens the info
    /// panel of a purchased, collapsed building, or otherwise works the panel. If it is off screen,
    /// it scrolls there without fast travel. With no upgradable socket, it moves to the active
    /// lineage's highest-income kingdom, by fast travel if needed, and taps that kingdom's house.
    /// </summary>
    private static IEnumerator screen_map_coroutine(ScreenMap screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        WidgetMapSocket widget_socket = screen.get_upgradable_socket(1);
        
        if (widget_socket != null && widget_socket.IsOnScreen)
        {
            WidgetMapBuildingInfo widget_info = widget_socket.WidgetMapBuildingInfo;

            if (widget_info != null && !widget_info.IsExpanded && widget_socket.Building.IsPurchased)
            {
                yield return start_coroutine(click_button_coroutine(widget_socket, widget_socket.on_click));
            }
            else { yield return start_coroutine(widget_map_building_info_coroutine(widget_socket.WidgetMapBuildingInfo)); }
        }
        else if (widget_socket != null && !widget_socket.IsOnScreen)
        {
            yield return start_coroutine(go_to_kingdom_coroutine(screen, widget_socket.Building.KingdomType, false));
        }
        else
        {
            KingdomType kingdom_type = Statistics.get_max_income_per_second_kingdom_type(KingdomManager.ActiveLineage);

            if (screen.VisibleKingdomType != kingdom_type)
            {
                yield return start_coroutine(go_to_kingdom_coroutine(screen, kingdom_type, true));
            }
            else
            {
                WidgetMapSocket widget_house = screen.get_socket(BuildingType.House, kingdom_type, FranchiseType.Invalid);

                if (widget_house != null && widget_house.IsOnScreen)
                {
                    // Random.Range(1, 10) gives 1 to 9 taps on the house.
                    s_click_count = UnityEngine.Random.Range(1, 10);

                    yield return start_coroutine(click_button_coroutine(widget_house, widget_house.on_click));
                }
            }
        }
    }

    /// <summary>
    /// Picks one menu entry in a fixed priority order: achievements, advisors, gold empire,
    /// prestige, quests, reward crates, the points offer, then the shop. Each entry opens on its
    /// notice or on a matching product or resource selection. The menu is dismissed when none
    /// applies.
    /// </summary>
    private static IEnumerator screen_menu_coroutine(ScreenMenu screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        if (NoticeManager.is_active(NoticeType.Achievements))
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_achievements_click));
        }
        else if (NoticeManager.is_active(NoticeType.AdvisorGacha) || is_selected<ProductAdvisorGachaSpin>())
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_advisors_click));
        }
        else if (NoticeManager.is_active(NoticeType.GoldEmpire) || is_selected<ProductCurrencyGoldEmpire>() || is_selected(PlayerResourceType.CurrencyGoldEmpire))
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_gold_empire_click));
        }
        else if (NoticeManager.is_active(NoticeType.Prestige) || (s_player_resource_selection != null && PlayerResourceManager.is_currency_prestige(s_player_resource_selection.PlayerResourceType)))
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_prestige_click));
        }
        else if (is_selected(PlayerResourceType.TokenQuest) || is_selected(PlayerResourceType.TokenQuestRefresh))
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_quests_click));
        }
        else if (NoticeManager.is_any_active(NoticeType.RewardCrate, NoticeType.IronSourcePoints) || is_selected(PlayerResourceType.CrateKey) || is_selected<ProductRewardCrate>())
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_reward_crates_click));
        }
        else if (NoticeManager.is_active(NoticeType.TapjoyPoints))
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_tapjoy_click));
        }
        else if (is_selected<ProductShop>())
        {
            yield return start_coroutine(click_button_coroutine(screen, screen.on_shop_click));
        }
        else { yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click)); }
    }

    /// <summary>
    /// Skips a quest when at least one quest token is held, keeping the screen open. It then drops
    /// any quest-token selection, since the visit has served it, and collects.
    /// </summary>
    private static IEnumerator screen_quest_coroutine(ScreenQuests screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        if (PlayerResourceManager.has_amount(PlayerResourceType.TokenQuest, 1d))
        {
            var widget = screen.GetComponentInChildren<WidgetScrollableQuest>(true);

            yield return start_coroutine(click_button_coroutine(screen, widget.on_skip_click, typeof(WidgetScrollableQuest), false));
        }

        if (is_selected(PlayerResourceType.TokenQuest) || is_selected(PlayerResourceType.TokenQuestRefresh))
        {
            s_player_resource_selection = null;
        }

        yield return start_coroutine(click_button_coroutine(screen, screen.on_collect_click));
    }

    /// <summary>
    /// Buys the reward crate whose tier equals the selected Variant and keeps the screen open.
    /// Without a selection or a match, it makes the click on the last line, with dismissal enabled.
    /// </summary>
    private static IEnumerator screen_reward_crates_coroutine(ScreenRewardCrates screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        if (is_selected<ProductRewardCrate>())
        {
            WidgetProductRewardCrate[] widgets = GameHelper.get_sorted_component_list<WidgetProductRewardCrate>(screen);

            for (int a = 0; a < widgets.Length; a++)
            {
                WidgetProductRewardCrate widget = widgets[a];
                ProductRewardCrate product = widget.Product;

                if (product != null && (int)product.TierType == s_product_selection.Variant)
                {
                    yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, null, false));

                    yield break;
                }
            }
        }

        yield return start_coroutine(click_button_coroutine(screen, screen.on_iron_source_click));
    }

    /// <summary>
    /// Switches tabs by calling the screen's handlers directly instead of simulating taps, then
    /// waits a second for the tab to fill. It buys the premium pack when one is available,
    /// otherwise the IAP or shop widget whose variant equals the selected Variant, clearing the
    /// selection before the click. If nothing is bought, both selections are dropped and the shop
    /// is dismissed.
    /// </summary>
    private static IEnumerator screen_shop_coroutine(ScreenShop screen)
    {
        if (screen == null || UICamera.DebugTouch != null) { yield break; }

        if (is_selected<ProductIAPCurrencyPremium>())
        { 
	        if (ProductManager.IsCurrencyPremiumPackAvailable)
	        {
		        screen.on_currency_premium_pack_click();
	        }
	        else
	        {
		        screen.on_currency_premium_click();
	        }
        }

        if (is_selected<ProductShopAdvisor>()) { screen.on_adivsors_click(); }

        if (is_selected<ProductShopCurrencyPrestige>()) { screen.on_currency_prestige_click(); }

        if (is_selected<ProductShopCurrencySoft>()) { screen.on_currency_soft_click(); }

        if (is_selected<ProductShopIncomeMultiplier>()) { screen.on_multiplier_click(); }

        if (is_selected<ProductShopMidasTap>()) { screen.on_midas_tap_click(); }

        yield return GameHelper.WAIT_FOR_SECOND;

        // When the pack is available, buying it takes priority over the individual premium
        // currency offers.
        if (is_selected<ProductIAPCurrencyPremium>() && ProductManager.IsCurrencyPremiumPackAvailable)
        {
	        var widget = screen.GetComponentInChildren<WidgetProductPack>(true);

	        yield return start_coroutine(click_button_coroutine(screen, widget.on_purchase_click, typeof(WidgetProductPack)));
        }
        else if (is_selected<ProductIAPCurrencyPremium>())
        {
            var widgets = screen.GetComponentsInChildren<WidgetProductIAP>(true);

            foreach (WidgetProductIAP widget in widgets)
            {
                ProductIAPCurrencyPremium product = widget.Product as ProductIAPCurrencyPremium;

                if (product == null || (int)product.ProductVariant != s_product_selection.Variant) { continue; }

                s_product_selection = null;

                yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, typeof(WidgetProductIAP)));

                yield break;
            }
        }

        if (is_selected<ProductShop>())
        {
            var widgets = screen.GetComponentsInChildren<WidgetProductShop>(true);

            foreach (WidgetProductShop widget in widgets)
            {
                ProductShop product = widget.Product;

                if (product == null || (int)product.ProductVariant != s_product_selection.Variant) { continue; }

                s_product_selection = null;

                yield return start_coroutine(click_button_coroutine(widget, widget.on_purchase_click, typeof(WidgetProductShop)));

                yield break;
            }
        }

        s_iap_selection = null;
        s_product_selection = null;

        yield return start_coroutine(click_button_coroutine(screen, screen.on_dismiss_click));
    }

    /// <summary>
    /// A purchased building gets a press held for a random duration from CLICK_HOLD_YIELDS. A
    /// building not yet purchased gets its for-sale click.
    /// </summary>
    private static IEnumerator widget_map_building_info_coroutine(WidgetMapBuildingInfo widget)
    {
        if (widget == null || widget.Building == null || UICamera.DebugTouch != null) { yield break; }

        if (widget.Building.IsPurchased)
        {
            // The longer hold lasts only until logic_coroutine resets s_yield_click on its next
            // pass.
            s_yield_click = CLICK_HOLD_YIELDS.get_random_entry();

            yield return start_coroutine(click_button_coroutine(widget, widget.on_press));
        }
        else
        {
            yield return start_coroutine(click_button_coroutine(widget, widget.on_for_sale_click));
        }
    }
    
    private static void on_screen_show_listener(ScreenBase screen)
    {
        // Arms the first-click wait in ui_show_coroutine for the new screen.
        s_yield_ui_show = GameHelper.WAIT_FOR_DECISECOND;
    }
    
    /// <summary>
    /// Resolves a tutorial step. TutorialRewardCrates08 is dismissed directly. Otherwise the first
    /// focused building info panel is worked, or failing that the first focused map socket is
    /// tapped, or failing both the tutorial's own buttons are clicked.
    /// </summary>
    private static IEnumerator tutorial_coroutine(TutorialBase tutorial)
    {
        if (tutorial == null || UICamera.DebugTouch != null) { yield break; }

        if (tutorial is TutorialRewardCrates08)
        {
            tutorial.dismiss();
            
            yield break;
        }

        if (TutorialManager.FocusBuildingInfo.is_index_valid(0))
        {
            yield return start_coroutine(widget_map_building_info_coroutine(TutorialManager.FocusBuildingInfo[0]));
        }
        else if (TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            yield return start_coroutine(click_button_coroutine(TutorialManager.FocusMapSocket[0], TutorialManager.FocusMapSocket[0].on_click));
        }
        else { yield return start_coroutine(click_button_coroutine(tutorial)); }
    }
}
