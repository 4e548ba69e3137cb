/*
 * Provides an in-game debug popup whose entries run actions such as granting currency, moving the
 * game clock and wiping data. A FunctionMenu collects named entries through its populate delegate.
 * setup builds the main menu, copies its entry names into the GCPopupList and shows it. The up and
 * down buttons move a selection index through the popup's items. When the popup reports a chosen
 * value, on_menu_item_selected looks up that name and runs its action. The selection index is
 * remembered per menu, keyed by the menu's Name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;



public class DebugMenu : MonoBehaviour
{
    // Constants.
    private const string BACK_SELECTION = "... Go Back";
    private const string SAVE_KEY_ANCHOR = "DebugAnchor";
    private const string COLOR_BLUE = "[1681C4]";
    private const string COLOR_GRAY = "[515151]";
    private const string COLOR_GREEN = "[92CD00]";
    private const string COLOR_ORANGE = "[FFA500]";
    private const string COLOR_RED = "[BB0000]";
    private const string SEPARATOR = "-------";

    // Classes.
    private class FunctionMenu
    {
        /// <summary>
        /// Lets add drop a separator that would directly follow another one; it is cleared by every
        /// non-separator entry.
        /// </summary>
        private bool m_is_previous_entry_separator;
        public Dictionary<string, Action> FunctionDictionary { get; private set; }
        public Action Populate { get; private set; }
        public float AutoRefreshInterval { get; private set; }
        public string Name { get; private set; }
        public bool CanClickRepeat { get; private set; }

        /// <summary>
        /// Name is taken from the populate method's own name, so a menu built from populate_main is
        /// called "populate_main" and its stored index lives under that key.
        /// </summary>
        public FunctionMenu(Action populate, float auto_refresh_interval = 0f, bool can_click_repeat = false)
        {
            Populate = populate;
            FunctionDictionary = new Dictionary<string, Action>();
            AutoRefreshInterval = auto_refresh_interval;
            CanClickRepeat = can_click_repeat;
            Name = populate.Method.Name;
        }

        /// <summary>
        /// Adds an entry whose action does nothing, as used for separators; it runs through the
        /// same duplicate and separator rules as the two-argument overload.
        /// </summary>
        public void add(string item_name)
        {
            add(item_name, no_op);
        }

        public void add(string item_name, Action action_to_execute)
        {
            // A null action adds nothing at all, not even a label.
            if (action_to_execute == null)
            {
                return;
            }

            // A back entry always gets a separator above it, which the separator rule below drops
            // if a separator is already the last entry.
            if (item_name == BACK_SELECTION)
            {
                add(SEPARATOR);
            }
            if (item_name == SEPARATOR)
            {
                // A leading separator is kept, because the flag starts false.
                if (m_is_previous_entry_separator)
                {
                    // No need for consecutive separators.
                    return;
                }
                m_is_previous_entry_separator = true;
                // Dictionary keys must be unique, so each repeated separator gets one more dash:
                // the second SEPARATOR is stored as eight dashes and the third as nine.
                while (FunctionDictionary.ContainsKey(item_name))
                {
                    item_name += "-";
                }
            }
            else
            {
                m_is_previous_entry_separator = false;
            }

            // Any other repeated name is padded with trailing spaces until it is unique, so two
            // entries called "A" become "A" and "A ".
            while (FunctionDictionary.ContainsKey(item_name))
            {
                item_name += " ";
            }
            FunctionDictionary.Add(item_name, action_to_execute);
        }

        private void no_op()
        { }
    }

    // Exposed members.
    [SerializeField] private GCPopupList m_popup_list;
    [SerializeField] private UIPanel m_panel;
    [SerializeField] private UISprite m_button_down;
    [SerializeField] private UISprite m_button_up;
    [SerializeField] private UIButton m_button_skip_tutorial;
    [SerializeField] private UIButton m_button_skip_tutorial_chain;
    [SerializeField] private UIButton m_button_test_suite;
    [SerializeField] private GameObject m_display_test_suite;
    [SerializeField] private UIAnchor m_anchor_primary;
    [SerializeField] private UIAnchor m_anchor_secondary;
    [SerializeField] private UILabel m_label_info;
    [SerializeField] private float m_repeater_click_rate;
    [SerializeField] private float m_repeater_delay;
    [SerializeField] private AspectRatioDefinition[] m_aspect_ratios;

    // Private.
    private Dictionary<string, int> m_function_indicies = new Dictionary<string, int>();
    private Stack<FunctionMenu> m_menu_stack = new Stack<FunctionMenu>();
    private FunctionMenu m_current_menu;
    private List<Func<string>> m_info_functions = new List<Func<string>>();
    private UISprite m_background_info;
    private bool m_tutorials_hide_completed = true;
    private float m_last_refresh_time;

    // Properties.
    public bool IsOpen
    {
        get { return m_popup_list.isOpen; }
    }

    public int NumItems
    {
        // Reports 24 entries when AdManager.IsBannerAdPossible is true and 26 otherwise.
        get { return AdManager.IsBannerAdPossible ? 24 : 26; }
    }

    /// <summary>
    /// Reads as 0 when there is no current menu or nothing has been stored for it yet, and ignores
    /// writes while there is no current menu.
    /// </summary>
    private int FunctionIndex
    {
        get
        {
            if (m_current_menu == null)
            {
                return 0;
            }
            int function_index = 0;
            m_function_indicies.TryGetValue(m_current_menu.Name, out function_index);
            return function_index;
        }
        set
        {
            if (m_current_menu == null)
            {
                return;
            }
            m_function_indicies[m_current_menu.Name] = value;
        }
    }

    // Public functions.
    public void setup()
    {
        // m_current_menu must be assigned before Populate runs, because populate_main adds its
        // entries through m_current_menu.
        m_current_menu = new FunctionMenu(populate_main);
        m_current_menu.Populate();
        // The popup gets the stored key strings, including padded duplicates and lengthened
        // separators, in the dictionary's enumeration order, so popup text matches the lookup keys
        // exactly.
        foreach (string item_name in m_current_menu.FunctionDictionary.Keys)
        {
            m_popup_list.AddItem(item_name);
        }
        on_debug_click();
    }

    public void toggle_visibility()
    {
        // UIManager.IsDebugMenuOpen may have made the menu without setting it up.
        if (m_current_menu == null)
        {
            setup();
            return;
        }
        NGUITools.SetActive(m_panel.gameObject, !m_panel.gameObject.activeSelf);
    }

    public void on_debug_click()
    {
        m_popup_list.Show();
    }

	public void on_up_click()
	{
		// Moves one position up from the remembered index; select clamps it, so pressing up on the
		// first entry stays on it.
		select(FunctionIndex - 1);
	}

	public void on_down_click()
	{
		select(FunctionIndex + 1);
	}

    /// <summary>
    /// Runs the entry the popup list now shows (its onChange calls this).
    /// </summary>
    public void on_menu_item_selected()
    {
        Action action;
        // Values that are not keys of the current menu, which can happen if the popup holds other
        // items, are ignored and the stored index is left as it was.
        if (m_current_menu.FunctionDictionary.TryGetValue(m_popup_list.value, out action))
        {
            // The index is stored as a position in the popup's item list, the same scale select
            // uses, and it is stored before the action runs.
            FunctionIndex = m_popup_list.items.IndexOf(m_popup_list.value);
            action();
        }
    }

    // Private functions.
    private void select(int index)
    {
        // Clamps into the popup's item range, so with 7 items an index of -1 becomes 0 and 7
        // becomes 6; the popup value is then set to the item at that position.
        FunctionIndex = Mathf.Clamp(index, 0, m_popup_list.items.Count - 1);
        m_popup_list.value = m_popup_list.items[FunctionIndex];
    }

    private void populate_main()
    {
        // Both grants are tagged PlayerResourceSource.Debug, which SoundManager's currency
        // listeners skip, so debug grants make no spend or purchase sound.
        m_current_menu.add("Add 1,000 Premium Currency", () => PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, 1000, PlayerResourceSource.Debug));
        m_current_menu.add("Add 1 Million Soft Currency", () => PlayerResourceManager.add_amount(KingdomManager.ActiveCurrencySoft, 1000000, PlayerResourceSource.Debug));
        // This SEPARATOR and the one after "Next Session" follow normal entries, so both are kept,
        // and the second is stored as eight dashes.
        m_current_menu.add(SEPARATOR);
        m_current_menu.add("Add 1 Hour", () => Main.debug_set_date(Main.Date.AddHours(1)));
        m_current_menu.add("Next Session", () => Main.debug_change_session(1));
        m_current_menu.add(SEPARATOR);
        // The wipe is done by a new DebugDataWipe component on a fresh GameObject, not inside this
        // method.
        m_current_menu.add("Data Wipe", () => new GameObject("DebugDataWipe").AddComponent<DebugDataWipe>());
    }

    [Conditional("UNITY_EDITOR")]
    public void editor_validate()
    {
        Array.ForEach(m_aspect_ratios, x =>
        {
        });
    }
}
