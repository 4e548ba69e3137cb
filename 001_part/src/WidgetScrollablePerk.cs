/*
 * List row for one prestige perk. populate stores the perk and sets its active state. refresh
 * fills the name, icon, type, requirement, cost and amount labels, and decides whether the button
 * can be pressed. Clicks are passed with the row's perk to the ScreenPrestige, when one exists.
 */
using UnityEngine;

public class WidgetScrollablePerk : WidgetScrollable
{
    [SerializeField]
    private UIButton m_button = null;

    [SerializeField]
    private UILabel m_label_name = null;

    [SerializeField]
    private UILabel m_label_type = null;

    [SerializeField]
    private UILabel m_label_amount = null;

    [SerializeField]
    private UILabel m_label_cost = null;

    [SerializeField]
    private UILabel m_label_requirement = null;
    
    [SerializeField]
    private UISprite m_sprite_advisor = null;

    [SerializeField]
    private GameObject m_display_active = null;

    [SerializeField]
    private GameObject m_display_inactive = null;

    [SerializeField]
    private UISprite[] m_sprite_icon = null;

    private PerkPrestige m_perk = null;

    override
    public ISortable Data
    {
        get { return m_perk; }
    }

    public void on_click()
    {
        // Does nothing when no ScreenPrestige is found.
        ScreenPrestige screen = ScreenManager.get<ScreenPrestige>();

        if (screen != null)
        {
            screen.on_perk_click(m_perk);
        }
    }

    override
    public void populate(object data)
    {
        m_perk = data as PerkPrestige;

        if (m_perk == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(gameObject, true);
        // The active and inactive displays are set only here and not in refresh, so a change in
        // IsActive appears after the next populate.
        NGUITools.SetActive(m_display_active, m_perk.IsActive);
        NGUITools.SetActive(m_display_inactive, !m_perk.IsActive);

        refresh();
    }

    override
    public void refresh()
    {
        if (m_perk == null)
        {
            return;
        }

        UIHelper.set_value(m_label_name, m_perk.DisplayName);
        UIHelper.set_sprite(m_sprite_icon, m_perk.SpriteName);
        
        PlayerResourceDelta requirement_delta = m_perk.get_requirement(true);

        // Available only for an inactive perk whose requirement is 0 or already held; a
        // requirement of 0 skips the funds check.
        m_button.IsAvailable = (m_perk.IsActive == false && (requirement_delta.Amount == 0 || PlayerResourceManager.has_amount(requirement_delta)));

        UIHelper.set_value(m_label_type, string.Empty);
        string perk_name = StringDefinitions.KEYS_DISPLAY_NAME_PERK[m_perk.PerkType];

        // The second format argument depends on the perk. It is the lucky-event key, or the player
        // resource for the two prestige potency types, then the franchise category, then the
        // franchise type, with the kingdom name as the fallback. The category wins when both
        // category and type are set.
        if (m_perk.PerkType == PerkType.LuckyEventPotency)
        {
            UIHelper.set_loc(m_label_type, perk_name, Localization.Get(ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value));
        }
        else if(m_perk.PerkType == PerkType.CurrencyPrestigePotency || m_perk.PerkType == PerkType.PrestigePotency)
        {
            UIHelper.set_loc(m_label_type, perk_name, StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[m_perk.PlayerResourceType]);
        }
        else if(m_perk.FranchiseCategory != FranchiseCategory.Invalid)
        {
            UIHelper.set_loc(m_label_type, perk_name, StringDefinitions.DISPLAY_NAMES_FRANCHISE_CATEGORY[m_perk.FranchiseCategory]);
        }
        else if (m_perk.FranchiseType != FranchiseType.Invalid)
        {
            UIHelper.set_loc(m_label_type, perk_name, StringDefinitions.DISPLAY_NAMES_FRANCHISE[m_perk.FranchiseType]);
        }
        else
        {
            UIHelper.set_loc(m_label_type, perk_name, StringDefinitions.DISPLAY_NAMES_KINGDOM[m_perk.KingdomType]);
        }
        
        UIHelper.set_value(m_label_requirement, requirement_delta.Amount);
        UIHelper.set_value(m_label_cost, m_perk.get_cost(true).Amount);

        // The advisor sprite shows when any PerkCost or PerkRequirement perk is active for this
        // perk's lineage and kingdom.
        bool is_advisor_active = AdvisorManager.is_any_perk_active(new PerkType[] { PerkType.PerkCost, PerkType.PerkRequirement }, m_perk.LineageType, m_perk.KingdomType);
        NGUITools.SetActive(m_sprite_advisor, is_advisor_active);

        // Reductions read as a cheaper percentage, additive perks as a plain percentage, and all
        // others as a multiplier prefixed with a plus sign.
        if (m_perk.IsReduction == true)
        {
            UIHelper.set_loc(m_label_amount, "LABEL_CHEAPER", new object[] { StringDefinitions.build_percent(m_perk.Value) });
        }
        else if (m_perk.IsAddative == true)
        {
            UIHelper.set_percent(m_label_amount, m_perk.Value);
        }
        else
        {
            UIHelper.set_value(m_label_amount, "+ " + Localization.Format("LABEL_MULTIPLIER", StringDefinitions.double_to_string(m_perk.Value)));
        }
    }
}
