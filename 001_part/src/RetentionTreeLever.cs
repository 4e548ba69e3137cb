/*
 * Parses a one-time reward attached to a retention tree node and carries it out on request. The
 * quoted section of the input holds an option and an argument: either a lucky event type with an
 * amount, or an advisor name. pull_lever runs the action at most once. It stores a pulled flag in
 * SaveSystem under a key built from the node and the action, and it raises
 * on_decision_lever_pulled_event only after the action succeeds.
 */
using System;
using System.Globalization;

public class RetentionTreeLever
{
    const string SAVE_KEY_LEVER = "RetentionTreeLever::";
    const string BLANK_LEVER = "ZZ,,";
    const string KEY_ACTION_ADVISOR = "next_advisor";
    const string KEY_ACTION_LUCKY_EVENT = "LuckyEventType";
    #region White Box
    string m_node_identifier;
    string m_action_to_take;
    string m_what_to_give;
    string m_amount_to_give;
    string m_lever_name;
    string m_cached_save_key;
    #endregion
    #region Constructors
    RetentionTreeLever() { }

    public RetentionTreeLever(string raw_input_string, string node_identifier)
    {
        m_node_identifier = node_identifier;

        // Input that contains BLANK_LEVER describes no action, and the lever is left with none.
        if (raw_input_string.Contains(BLANK_LEVER))
            return;

        string[] parts = null;
        // Straight and curly single quotes all delimit the quoted section, so "['next_advisor,X']"
        // splits into "[", "next_advisor,X" and "]".
        parts = raw_input_string.Split('‘','’','\'');
        if (parts.Length < 3) //Should be "[", "option,arg", "]"
            return; //No action was specified.

        // Exactly one comma is allowed, so the argument itself cannot contain a comma.
        var option_and_arg = parts[1].Split(',');
        if (option_and_arg.Length != 2)
            return; //No action arg was specified.

        if (option_and_arg[0].StartsWith(KEY_ACTION_LUCKY_EVENT))
        {
            m_action_to_take = KEY_ACTION_LUCKY_EVENT;
            // For a lucky event, the option names the type after its "LuckyEventType." prefix, and
            // the argument is the amount.
            m_what_to_give = option_and_arg[0].Replace("LuckyEventType.", string.Empty);
            m_amount_to_give = option_and_arg[1];
        }
        else if (option_and_arg[0].StartsWith(KEY_ACTION_ADVISOR))
        {
            m_action_to_take = KEY_ACTION_ADVISOR;
            m_what_to_give = option_and_arg[1];
            // An advisor option takes the advisor name from the argument and always counts one.
            m_amount_to_give = "1";
        }
        // The name joins node, action, type and amount, so the same lever on two different nodes
        // keeps separate saved flags.
        m_lever_name = SAVE_KEY_LEVER + string.Format("{0}:{1}:{2}:{3}", 
            m_node_identifier, m_action_to_take, m_what_to_give, m_amount_to_give);
    }
    #endregion

    #region Public Helper Methods
    public static event Action<string, string, string, string> on_decision_lever_pulled_event;

    #endregion

    #region Accessors
    public bool HasLeverBeenPulled
    {
        get 
        {
            // A lever with no recognized action reports itself as pulled, so pull_lever returns
            // false without doing anything.
            if (m_action_to_take == null)
                return true; //Invalid action, return "true" irrelevant of actual state
            bool lever_result = SaveSystem.get_bool(CachedSaveKey);
            return lever_result; 
        }
        private set
        {
            SaveSystem.set_bool(CachedSaveKey, value);
        }
    }

    string CachedSaveKey
    {
        get {
            // The key is built on first use and then reused.
            if (m_cached_save_key == null)
                m_cached_save_key = SAVE_KEY_LEVER + m_lever_name;
            return m_cached_save_key;
        }
    }
    #endregion

    #region Public Methods
    public void print()
    {
    }

    public bool pull_lever()
    {
        // A lever that SaveSystem already records as pulled is not run again.
        if (HasLeverBeenPulled)
            return false;

        bool successfully_executed = false;

        if (m_action_to_take == KEY_ACTION_ADVISOR)
            successfully_executed = pull_lever_advisor();
        if (m_action_to_take == KEY_ACTION_LUCKY_EVENT)
            successfully_executed = pull_lever_lucky_event();

        if (successfully_executed) {
            if (on_decision_lever_pulled_event != null)
                on_decision_lever_pulled_event(m_action_to_take, m_what_to_give, m_amount_to_give, m_node_identifier);
            
        }

        return successfully_executed;
    }
    #endregion
    #region Private Helper Methods
    bool pull_lever_advisor()
    {
        return set_next_advisor();
    }

    bool pull_lever_lucky_event()
    {
        LuckyEventType lucky_event_type = LuckyEventType.Invalid ;

        try
        {
            // Parsing here is case-sensitive. An unknown name throws and is caught, leaving
            // Invalid, so the pull fails.
            lucky_event_type = (LuckyEventType)Enum.Parse(typeof(LuckyEventType), m_what_to_give);
        }
        catch (Exception)
        {
        }

        if (lucky_event_type != LuckyEventType.Invalid)
            return set_next_lucky_event(lucky_event_type);
        else
            return false;
    }

    bool set_next_lucky_event(LuckyEventType lucky_event_type)
    {
        double reward = 0;
        // The amount is read with the invariant culture, so "2.5" reads as 2.5 on any device
        // locale. A zero, negative or unreadable amount fails without marking the lever.
        if (!Double.TryParse(m_amount_to_give, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out reward) || reward <= 0)
            return false;
        LuckyEventDefinition event_def = new LuckyEventDefinition(lucky_event_type, LuckyEventSize.Big, reward, 0);

        LuckyEventManager.CachedLuckyEvent = event_def;

        LuckyEventManager.trigger_cached_lucky_event();

        // The flag is saved only after the event has been triggered.
        HasLeverBeenPulled = true;
        return true;
    }

    bool set_next_advisor()
    {
        AdvisorBase advisor_to_swap = AdvisorManager.get_advisor(m_what_to_give);
        // An unknown advisor name fails and leaves the lever unpulled, so a later pull can try
        // again.
        if (advisor_to_swap == null)
            return false;
        AdvisorGacha.CachedNextAdvisor = advisor_to_swap;
        HasLeverBeenPulled = true;
        return true;
    }


    #endregion
}
