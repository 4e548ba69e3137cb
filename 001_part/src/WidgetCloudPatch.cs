/*
 * Drives an entry form that holds either a player resource type with an amount, or a typed save
 * key with its value, and normalises what was typed. The resource list is built from the enum's
 * cached display names. Two static tables give each type a readable name and an upper bound used
 * to clamp the amount. validate() removes placeholder text, turns an "advisor" search into an int
 * save key, clears inputs that form neither kind of entry, and then reformats a resource amount
 * through set_display_name. The properties parse the input field on each read rather than caching,
 * so they follow the current field text.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lets a player resource or a saved value be entered and patched.
/// </summary>
public class WidgetCloudPatch : MonoBehaviour 
{
    /// <summary>
    /// Placeholder texts. validate() clears any input starting with '&lt;', which covers
    /// DEFAULT_INPUT_VALUE and DEFAULT_SAVE_KEY.
    /// </summary>
    private const string DEFAULT_INPUT_VALUE = "<value>";
    private const string DEFAULT_LIST_VALUE  = "---";
    private const string DEFAULT_SAVE_KEY    = "<save_key>";

    /// <summary>
    /// Readable names placed after the clamped amount in set_display_name; Invalid maps to the list
    /// placeholder. populate() passes this table to pad_missing_enums with "NULL" before any lookup
    /// by the selected type.
    /// </summary>
    private static Dictionary<PlayerResourceType, string> PLAYER_RESOURCE_NAMES = new Dictionary<PlayerResourceType, string>
    {
      {PlayerResourceType.Invalid,                     DEFAULT_LIST_VALUE},
      {PlayerResourceType.CurrencyFestivalCapitalistHill, "Festival: Light Bulbs"},
      {PlayerResourceType.CurrencyFestivalChristmas,      "Festival: Bulbs"},
      {PlayerResourceType.CurrencyFestivalEaster,         "Festival: Easter Eggs"},
      {PlayerResourceType.CurrencyFestivalFathersDay,     "Festival: Wrenches"},
      {PlayerResourceType.CurrencyFestivalHalloween,      "Festival: Pumpkins"},
      {PlayerResourceType.CurrencyFestivalIndependenceDay, "Festival: Stars"},
      {PlayerResourceType.CurrencyFestivalLaborDay,       "Festival: Ribbons"},
      {PlayerResourceType.CurrencyFestivalMotoCity,       "Festival: Tires"},
      {PlayerResourceType.CurrencyFestivalSpring,        "Festival: Flowers"},
      {PlayerResourceType.CurrencyFestivalStPatricks,    "Festival: Clovers"},
      {PlayerResourceType.CurrencyFestivalSummer,        "Festival: Beach Balls"},
      {PlayerResourceType.CurrencyFestivalSuperBowl,     "Festival: Footballs"},
      {PlayerResourceType.CurrencyFestivalThanksgiving,  "Festival: Turkeys"},
      {PlayerResourceType.CurrencyFestivalValentines,    "Festival: Hearts"},
      {PlayerResourceType.CurrencyGoldEmpire,            "Gold Empire Tickets"},
      {PlayerResourceType.CurrencyPremium,              "Gems"},
      {PlayerResourceType.CurrencyPrestigeA,            "Prestige: Bizbots"},
      {PlayerResourceType.CurrencyPrestigeB,            "Prestige: Astrobots"},
      {PlayerResourceType.CurrencyPrestigeC,            "Prestige: Monkeybots"},
      {PlayerResourceType.CurrencySoftA,                "Currency: Earth Cash"},
      {PlayerResourceType.CurrencySoftB,                "Currency: Space Credits"},
      {PlayerResourceType.CurrencySoftC,                "Currency: Jungle Bananas"},
      {PlayerResourceType.IncomeMultiplierA,            "Profit Multiplier: Earth"},
      {PlayerResourceType.IncomeMultiplierB,            "Profit Multiplier: Space"},
      {PlayerResourceType.IncomeMultiplierC,            "Profit Multiplier: Jungle"},
      {PlayerResourceType.QuestPoint,                   "Quest Points"},
      {PlayerResourceType.TokenGachaBronze,             "Gacha: Bronze"},
      {PlayerResourceType.TokenGachaSilver,             "Gacha: Silver"},
      {PlayerResourceType.TokenGachaGold,               "Gacha: Gold"},
      {PlayerResourceType.TokenFortuneWheel,            "Token: Fortune Wheel"},
      {PlayerResourceType.TokenPrestige,                "Token: Prestige"},
      {PlayerResourceType.TokenProductCurrencySoft,     "Token: Day of Cash"},
      {PlayerResourceType.TokenProfitBoost,             "Token: Profit Boost"},
      {PlayerResourceType.TokenQuest,                   "Token: Quest"},
      {PlayerResourceType.TokenQuestRefresh,            "Token: Quest Refresh"},
      {PlayerResourceType.CrateKey,                     "Crate Key"},   
      {PlayerResourceType.VIP,                          "VIP Points"},   
      {PlayerResourceType.VIPTime,                      "VIP Hours"},   
    };

    /// <summary>
    /// Upper bound per type used to clamp the entered amount: typing 50 for a gacha token type is
    /// cut to 10, and 30000 gems to 20000. Invalid has no entry here; populate() hands this table
    /// to pad_missing_enums with a default of 0 before set_display_name indexes it.
    /// </summary>
    private static Dictionary<PlayerResourceType, double> PLAYER_RESOURCE_LIMITS = new Dictionary<PlayerResourceType, double>
    {
      {PlayerResourceType.CurrencyFestivalCapitalistHill, 500000},
      {PlayerResourceType.CurrencyFestivalChristmas,      500000},
      {PlayerResourceType.CurrencyFestivalEaster,         500000},
      {PlayerResourceType.CurrencyFestivalFathersDay,     500000},
      {PlayerResourceType.CurrencyFestivalHalloween,      500000},
      {PlayerResourceType.CurrencyFestivalIndependenceDay, 500000},
      {PlayerResourceType.CurrencyFestivalLaborDay,       500000},
      {PlayerResourceType.CurrencyFestivalMotoCity,       500000},
      {PlayerResourceType.CurrencyFestivalSpring,        500000},
      {PlayerResourceType.CurrencyFestivalStPatricks,    500000},
      {PlayerResourceType.CurrencyFestivalSummer,        500000},
      {PlayerResourceType.CurrencyFestivalSuperBowl,     500000},
      {PlayerResourceType.CurrencyFestivalThanksgiving,  500000},
      {PlayerResourceType.CurrencyFestivalValentines,    500000},
      {PlayerResourceType.CurrencyGoldEmpire,            500000},
      {PlayerResourceType.CurrencyPremium,              20000},
      {PlayerResourceType.CurrencyPrestigeA,            1e200},
      {PlayerResourceType.CurrencyPrestigeB,            1e200},
      {PlayerResourceType.CurrencyPrestigeC,            1e200},
      {PlayerResourceType.CurrencySoftA,                1e200},
      {PlayerResourceType.CurrencySoftB,                1e200},
      {PlayerResourceType.CurrencySoftC,                1e200},
      {PlayerResourceType.IncomeMultiplierA,            1000},
      {PlayerResourceType.IncomeMultiplierB,            1000},
      {PlayerResourceType.IncomeMultiplierC,            1000},
      {PlayerResourceType.QuestPoint,                   1000},
      {PlayerResourceType.TokenGachaBronze,             10},
      {PlayerResourceType.TokenGachaSilver,             10},
      {PlayerResourceType.TokenGachaGold,               10},
      {PlayerResourceType.TokenFortuneWheel,            10},
      {PlayerResourceType.TokenPrestige,                10},
      {PlayerResourceType.TokenProductCurrencySoft,     10},
      {PlayerResourceType.TokenProfitBoost,             10},
      {PlayerResourceType.TokenQuest,                   10},
      {PlayerResourceType.TokenQuestRefresh,            10},
      {PlayerResourceType.CrateKey,                     1000},   
      {PlayerResourceType.VIP,                          20000},   
      {PlayerResourceType.VIPTime,                      504},   
    };

    /// <summary>
    /// Static like the two tables, so the padding call happens on the first populate() of any
    /// instance and not again.
    /// </summary>
    private static bool s_is_padded = false;

    [SerializeField] private UIPopupList m_list_player_resource;
    [SerializeField] private UIPopupList m_list_save_type;
    [SerializeField] private UIInput m_input_value;
    [SerializeField] private UIInput m_input_save_key;
    [SerializeField] private UILabel m_label_display_name;
    [SerializeField] private UILabel m_label_popup_list;
    [SerializeField] private WidgetPlayerResourceDelta m_widget_player_resource;

    #region Properties
    /// <summary>
    /// Maps the selected list entry text back to a type. With no list assigned it reads as Invalid,
    /// which makes IsPlayerResource false.
    /// </summary>
    public PlayerResourceType PlayerResourceType 
    { 
        get
        {
            if (m_list_player_resource == null) { return PlayerResourceType.Invalid; }
            return PlayerResourceManager.get_player_resource_type(m_list_player_resource.value);
        }
    }

    public string SaveKey                               { get { return m_input_save_key != null ? m_input_save_key.value : string.Empty; } }


    /// <summary>
    /// A resource entry needs a chosen type and a parsed amount above zero. Text that fails to
    /// parse reads as 0, so it does not count.
    /// </summary>
    public bool IsPlayerResource
    {
        get
        {
            return (this.PlayerResourceType != PlayerResourceType.Invalid && SaveValueDouble > 0); 
        }
    }

    /// <summary>
    /// A save entry needs both fields non-empty and a save type of int, float, double or string.
    /// The value is not parsed here, so "abc" with type int still counts as save data.
    /// </summary>
    public bool IsSaveData
    {
        get
        {
            if (m_input_save_key == null || m_input_value == null) { return false; }
            return (!string.IsNullOrEmpty(m_input_save_key.value) && !string.IsNullOrEmpty(m_input_value.value) && (IsSaveKeyInt || IsSaveKeyFloat || IsSaveKeyDouble || IsSaveKeyString)); 
        }
    }

    public bool IsSaveKeyInt                            { get { return (m_list_save_type != null && m_list_save_type.value == "int"); } }
    public bool IsSaveKeyFloat                          { get { return (m_list_save_type != null && m_list_save_type.value == "float"); } }
    public bool IsSaveKeyDouble                         { get { return (m_list_save_type != null && m_list_save_type.value == "double"); } }
    public bool IsSaveKeyString                         { get { return (m_list_save_type != null && m_list_save_type.value == "string"); } }
    
    /// <summary>
    /// Each typed getter returns its zero value unless the save type matches. A failed TryParse
    /// also yields 0, so "12x" reads as 0.
    /// </summary>
    public int SaveValueInt
    {
        get
        {
            if (m_input_value == null || !IsSaveKeyInt) { return 0; }
            int output = 0;
            int.TryParse(m_input_value.value, out output);
            return output;
        }
    }
    
    public float SaveValueFloat
    {
        get
        {
            if (m_input_value == null || !IsSaveKeyFloat) { return 0f; }
            float output = 0f;
            float.TryParse(m_input_value.value, out output);
            return output;
        }
    }

    /// <summary>
    /// This getter also serves resource amounts. It parses when either a resource type is selected
    /// or the save type is double, so with a resource chosen it returns the typed number whatever
    /// the save type is.
    /// </summary>
    public double SaveValueDouble
    {
        get
        {
            if (m_input_value == null || (this.PlayerResourceType == PlayerResourceType.Invalid && !this.IsSaveKeyDouble)) { return 0; }
            double output = 0;
            double.TryParse(m_input_value.value, out output);
            return output;
        }
    }

    public string SaveValueString
    {
        get
        {
            if (m_input_value == null || !IsSaveKeyString) { return string.Empty; }
            return m_input_value.value;
        }
    }
    #endregion

    /// <summary>
    /// Puts the resource list back on its Invalid entry and blanks the save type and both inputs.
    /// </summary>
    public void reset()
    {
        if (m_list_player_resource != null)
        {
            m_list_player_resource.value = EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.Invalid];
            UIHelper.set_value(m_label_popup_list, m_list_player_resource.value);
        }

        if (m_list_save_type != null)
        {
            m_list_save_type.value = string.Empty;
            UIHelper.set_value(m_label_popup_list, m_list_save_type.value);
        }

        if (m_input_value != null)
        {
            m_input_value.value = string.Empty;
        }

        if (m_input_save_key != null)
        {
            m_input_save_key.value = string.Empty;
        }
    }

    /// <summary>
    /// Normalises the form in a fixed order. It resolves an advisor search, drops placeholder text,
    /// clears inputs that make neither a resource nor a save entry, resets both lists when the
    /// value is empty, and finally reformats a resource amount. Each step reads the fields as the
    /// previous step left them, so reordering changes the outcome.
    /// </summary>
    public void validate()
    {
        // Advisor helper...
        // Advisor helper...
        // Advisor helper...
        if (m_list_save_type != null && m_list_save_type.value == "advisor") 
        {
            // The typed key is used as a lower-cased search term. The first advisor whose
            // lower-case display name or unique ID contains it wins, and the form becomes an int
            // save against that advisor's count key. With no match the key becomes the
            // placeholder, which the next steps clear.
            string searchstr = m_input_save_key.value.ToLower();
        	AdvisorBase advisor = AdvisorManager.Advisors.Find(x => x.DisplayNameLower.Contains(searchstr) || x.UniqueID.Contains(searchstr));
        	
            m_list_save_type.value = "int";
            m_input_save_key.value = advisor != null ? advisor.SaveKeyCount : DEFAULT_SAVE_KEY;
        }

        // Placeholders start with '<'; clearing them here keeps them out of the parsing done by
        // the checks below.
        if (m_input_value != null && m_input_value.value.StartsWith("<"))
        {
            m_input_value.value = string.Empty;
        }

        if (m_input_save_key != null && m_input_save_key.value.StartsWith("<"))
        {
            m_input_save_key.value = string.Empty;
        }

        // An entry that is neither a valid resource amount nor a complete save has nothing to
        // keep, so both inputs are emptied.
        if (!IsPlayerResource && !IsSaveData) 
        { 
            if (m_input_value != null)
            {
                m_input_value.value = string.Empty;
            }

            if (m_input_save_key != null)
            {
                m_input_save_key.value = string.Empty;
            }
        }

        // An empty value, whether typed that way or cleared above, sends the resource list back to
        // Invalid and the save type to the list placeholder.
        if (string.IsNullOrEmpty(m_input_value.value))
        {
            if (m_list_player_resource != null)
            {
                m_list_player_resource.value = EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.Invalid];
                UIHelper.set_value(m_label_popup_list, m_list_player_resource.value);
            }

            if (m_list_save_type != null)
            {
                m_list_save_type.value = DEFAULT_LIST_VALUE;
                UIHelper.set_value(m_label_popup_list, m_list_save_type.value);
            }
        }

        // Only resource entries are reformatted; a save entry keeps its text as typed.
        if (!IsPlayerResource) { return; }

        set_display_name();
    }
    
    /// <summary>
    /// Runs when either list changes. The shared label follows the selection and the preview is
    /// rebuilt. Soft and prestige currencies get the default keyboard, while every other type gets
    /// a number pad.
    /// </summary>
    public void on_popup_list_changed()
    {
        if (m_list_player_resource != null)
        {
            UIHelper.set_value(m_label_popup_list, m_list_player_resource.value);
            set_display_name();

            if (PlayerResourceManager.is_currency_soft(this.PlayerResourceType) || PlayerResourceManager.is_currency_prestige(this.PlayerResourceType)) 
            {
                m_input_value.keyboardType = UIInput.KeyboardType.Default;
            }
            else 
            {
                m_input_value.keyboardType = UIInput.KeyboardType.NumberPad;
            }
        }

        if (m_list_save_type != null)
        {
            UIHelper.set_value(m_label_popup_list, m_list_save_type.value);
        }
    }

    /// <summary>
    /// Rebuilds the resource list: Invalid first, then the other types' cached display names in
    /// alphabetical order. The loop starts at 1, so index 0 of the enum list stays out of the
    /// sorted part, and Invalid is added on its own at the top.
    /// </summary>
    public void populate()
    {
        if (m_list_player_resource == null) { return; }

        if (!s_is_padded)
        {
            GameHelperTycoon.pad_missing_enums(PLAYER_RESOURCE_NAMES, "NULL");
            GameHelperTycoon.pad_missing_enums(PLAYER_RESOURCE_LIMITS, 0);
            s_is_padded = true;
        }

        List<string> display_names = new List<string>(EnumList.PLAYER_RESOURCE_TYPE.Length);
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i) 
        {
            display_names.Add(EnumCache.PLAYER_RESOURCE_TYPE[EnumList.PLAYER_RESOURCE_TYPE[i]]);
        }

        display_names.Sort();

        m_list_player_resource.Clear();
        m_list_player_resource.AddItem(EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.Invalid]);
        for (int i = 0; i < display_names.Count; ++i)
        {
            m_list_player_resource.AddItem(display_names[i]);
        }
    }

    /// <summary>
    /// Clamps the amount to the range from 0 to the selected type's limit and rounds up. For
    /// example, 12.3 Quest Points gives 13, 5000 gives 1000, and -4 gives 0. The preview widget and
    /// the display label then show that same number, with the type's readable name or the
    /// placeholder for Invalid.
    /// </summary>
    private void set_display_name()
    {
        double num = Math.Max(0, Math.Min(SaveValueDouble, PLAYER_RESOURCE_LIMITS[this.PlayerResourceType]));
        num = Math.Ceiling(num);

        if (PlayerResourceType != PlayerResourceType.Invalid)
        {
            // Amounts up to just under 1e15 get group separators in the current culture, such as
            // "1,234,567". Larger ones switch to exponent form, so 2.5e15 becomes "2.5e15".
            m_input_value.value = num > 9.999999999999999e+14 ? num.ToString("0.##e-0") : num.ToString("N0");
        }
        m_widget_player_resource.populate(new PlayerResourceDelta(PlayerResourceType, num));

        if (PlayerResourceType == PlayerResourceType.Invalid)
        {
            UIHelper.set_value(m_label_display_name, DEFAULT_LIST_VALUE);
        }
        else
        {
            UIHelper.set_value(m_label_display_name, string.Format("{0} {1}", StringDefinitions.double_to_string(num), PLAYER_RESOURCE_NAMES[PlayerResourceType]));
        }
    }
}
