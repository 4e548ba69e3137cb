/*
 * Shows one HUD advisor slot, identified by a lineage and a slot index, and keeps it in step with
 * AdvisorManager. refresh is the central step: it looks up the preset advisor for the slot, hides
 * or shows the level, rarity and lineage widgets, decides whether the product notice is lit, and
 * starts the resource loader. on_click picks one of four actions from the same state, then calls
 * refresh again. Event listeners subscribed in Awake and released in OnDestroy call refresh when
 * advisors are activated or bundles finish loading.
 */
using System;
using UnityEngine;

/*
Advisor's slot view on the HUD

Note for designer - this is the attach point in the slot prefab to spawn a portrait if the slot can display.
*/
public class WidgetAdvisorSlot : MonoBehaviour, IWidgetAdvisor
{
    /// <summary>
    /// Format string for the save key; {0} becomes the advisor's UniqueID, so each advisor keeps
    /// its own notice-click time.
    /// </summary>
    private const string SAVE_KEY_ADVISOR_TIME = "WidgetAdvisorSlot::{0}NoticeTime";

    [SerializeField] private WidgetAdvisorLevel m_widget_level;
    [SerializeField] private WidgetLineageDisplay m_widget_lineage_display;
    [SerializeField] private WidgetStarRarity m_widget_star_rarity;
    [SerializeField] private Transform m_portrait_attach;
    [SerializeField] private GameObject m_notice_product_available;
    [SerializeField] private GameObject m_selected_highlight;
    /// <summary>
    /// Seconds to wait before refreshing after an activation event; zero or less refreshes at once.
    /// </summary>
    [SerializeField] private float m_refresh_delay;
    [SerializeField] private UITweener[] m_tweens_activate;

    private LineageType m_lineage_type = LineageType.Invalid;
    /// <summary>
    /// -1 is the "not yet parsed" marker for SlotIndex.
    /// </summary>
    private int m_index = -1;
    private AdvisorResourceLoader m_resource_loader;
    private string m_save_key_notice;

    public AdvisorBase Advisor { get; private set; }
    public AdvisorPortrait AdvisorPortrait { get; set; }

    public bool IsNoticeEnabled { get; private set; }
    public bool ForceShown { get; private set; }
    public bool IsHighlighted 
    { 
        // Without a highlight object the slot always reports not highlighted.
        get { return m_selected_highlight != null ? m_selected_highlight.activeSelf : false; } 
        set { NGUITools.SetActive(m_selected_highlight, value); } 
    }
    public LineageType LineageType 
    { 
        get { return m_lineage_type; }
        set
        {
            m_lineage_type = value;
            // Assigning a lineage reloads the slot right away.
            refresh();
        }
    }
    public Transform PortraitAttach { get { return m_portrait_attach; } }
    public int SlotIndex
    {
        get
        {
            if (m_index == -1)
            {
                // Reads the slot number from the last two characters of the object name, so
                // "Slot03" gives 3. A suffix that is not an integer makes int.Parse throw, and a
                // name shorter than two characters makes Substring throw.
                string tmp = gameObject.name.Substring(gameObject.name.Length - 2, 2);
                // The clamp keeps the cached value at zero or above, so "-1" becomes 0 and the
                // value is never parsed again.
                m_index = Mathf.Max(0, int.Parse(tmp));
            }
            return m_index;
        }
    }

    public double TimeNoticeClicked
    {
        // Uses the per-advisor key built in refresh; it returns 0 if no click was ever saved.
        get { return SaveSystem.get_double(m_save_key_notice, 0); }
        private set { SaveSystem.set_double(m_save_key_notice, value); }
    }

    public void on_click()
    {
        // No advisor found, show the advisor gacha
        if (Advisor == null)
        {
            PopupManager.show<PopupAdvisorGacha>(UIShowSource.HUDBottomAdvisorSlot);
        }
        // Got a non new Advisor available, show purchase popup
        else if (IsNoticeEnabled)
        {
            // Saving the current time here makes the refresh at the end of on_click fail the
            // one-day check, so the notice goes off.
            TimeNoticeClicked = Main.CurrentTime;
            PopupManager.show<PopupAdvisorProductAvailable>(new object[] { Advisor, UIShowSource.HUDBottomAdvisorSlot });
        }
        // Active advisor not in the same lineage? Swap to the other advisor in the same slot
        else if (Advisor.ActiveLineage != m_lineage_type)
        {
            AdvisorManager.deactivate_advisor(Advisor);
            // Re-activates the same advisor under this slot's lineage and index, moving it out of
            // its other lineage.
            AdvisorManager.activate_advisor(m_lineage_type, Advisor, SlotIndex, false);
        }
        // Open advisor selection screen
        else
        {
            ScreenManager.show<ScreenAdvisorSelection>(m_lineage_type, SlotIndex, UIShowSource.WidgetAdvisorSlot);
        }
        // Runs after every branch so the slot reflects any change the chosen action made.
        refresh();
    }

    public void refresh()
    {
        Advisor = AdvisorManager.get_preset_advisor(m_lineage_type, SlotIndex);
        // ForceShown is set to true on every refresh, whatever the outcome.
        ForceShown = true;
        IsNoticeEnabled = false;

        // Everything optional starts hidden, so an empty slot shows nothing left over from a
        // previous advisor.
        NGUITools.SetActive(m_notice_product_available, false);
        NGUITools.SetActive(m_widget_level, Advisor != null);
        NGUITools.SetActive(m_widget_lineage_display, false);

        if (Advisor == null)
        {
            // The early return skips the notice and loader steps, so an empty slot never builds a
            // save key.
            NGUITools.SetActive(AdvisorPortrait, false);
            return;
        }

        // Star rarity
        if (m_widget_star_rarity != null)
        {
            m_widget_star_rarity.populate(Advisor.Rarity);
        }

        // Lineage display
        if (Advisor.ActiveLineage != m_lineage_type)
        {
            // The lineage badge shows only when the advisor is active in a lineage other than this
            // slot's.
            NGUITools.SetActive(m_widget_lineage_display, true);
            m_widget_lineage_display.show(Advisor.ActiveLineage);
        }
        
        // Display leveling
        if (m_widget_level != null)
        {
            m_widget_level.populate(Advisor);
        }

        // Double-dip product notice
        m_save_key_notice = string.Format(SAVE_KEY_ADVISOR_TIME, Advisor.UniqueID);
        // All five conditions must hold. The time check is strict, with times in seconds, so a
        // click at time 1000 allows the notice again only once the current time passes 87400.
        IsNoticeEnabled = PlayerManager.Level >= ABVariables.ADVISOR_PRODUCT_NOTICE_AVAILABLE_REQUIRED_LEVEL.Value
                          && ABVariables.ADVISOR_PRODUCT_NOTICE_AVAILABLE.Value
                          && Main.CurrentTime - TimeNoticeClicked > TimeSpan.FromDays(1).TotalSeconds
                          && ProductManager.is_product_available(Advisor)
                          && AdvisorManager.HasHadDuplicate;
        NGUITools.SetActive(m_notice_product_available, IsNoticeEnabled);

        // Load animation and portrait
        if (m_resource_loader == null)
        {
            // Created once and reused; OnDisable resets it, and the next refresh loads again.
            m_resource_loader = new AdvisorResourceLoader();
            m_resource_loader.set_owner(this);
        }
        m_resource_loader.load();
    }

    public void refresh_portrait()
    {
        if (AdvisorPortrait == null)
            return;
        NGUITools.SetActive(AdvisorPortrait, true);
    }

    public void reset_portrait()
    {
        // Hands the portrait back to its pool before dropping the reference.
        if (AdvisorPortrait != null)
            AdvisorPortrait.return_to_pool(false);
        AdvisorPortrait = null;
    }

    public void set_portrait(AdvisorPortrait portrait)
    {
        AdvisorPortrait = portrait;
        refresh_portrait();
    }

    //========================================================================//
    // Listeners
    //========================================================================//
    private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
    {
        // Ignores activations meant for other slots or lineages.
        if (lineage_type != m_lineage_type || slot != SlotIndex)
            return;

        if (new_advisor != null)
        {
            // The activation tweens play only when an advisor is placed, not when one is removed.
            UIHelper.play(m_tweens_activate, true, true);
        }

        if (m_refresh_delay <= 0)
        {
            refresh();
        }
        else
        {
            GameHelper.wait_to_call(this, refresh, m_refresh_delay, false);
        }
    }

    private void on_advisor_preset_activated_listener(LineageType lineage_type)
    {
        refresh();
    }

    private void on_bundle_load_succeeded_listener(string bundle_id, AssetBundle bundle)
    {
        // Defers the refresh through wait_to_call with no delay, instead of calling it inside the
        // download event.
        GameHelper.wait_to_call(this, refresh, 0f, false);
    }

    // ========================================================================= //
    // Unity methods
    // ========================================================================= //
    private void OnEnable()
    {
        refresh();
    }

    private void OnDisable()
    {
        if (m_resource_loader != null)
            m_resource_loader.reset();
    }

    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so a disabled slot still refreshes; each
        // subscription is removed in OnDestroy.
        AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
        AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
    }

    private void OnDestroy()
    {
        AdvisorManager.on_advisor_activated_event -= on_advisor_activated_listener;
        AdvisorManager.on_advisor_preset_activated_event -= on_advisor_preset_activated_listener;
        DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_listener;
    }
}
