/// <summary>
/// Names of the game events that functional tests wait for, as written in the test files.
/// </summary>
public static class EventNames
{
    /// <summary>
    /// Because these are const strings, their values are copied into every caller when it is
    /// compiled, so changing a value means rebuilding all code that uses it.
    /// </summary>
    public const string ON_ADVISOR_COUNT_CHANGED    = "on_advisor_count_changed";
    public const string ON_BUILDING_PURCHASE        = "on_building_purchase";
    /// <summary>
    /// This is the one name about the test run itself; every other name is a game or store event.
    /// </summary>
    public const string ON_FUNCTIONAL_TEST_COMPLETE = "on_functional_test_complete";
    public const string ON_HOUSE_TAP                = "on_house_tap";
    /// <summary>
    /// The four lucky event names share one prefix and end in accepted, available, complete and
    /// expired.
    /// </summary>
    public const string ON_LUCKY_EVENT_ACCEPTED     = "on_lucky_event_accepted";
    public const string ON_LUCKY_EVENT_AVAILABLE    = "on_lucky_event_available";
    public const string ON_LUCKY_EVENT_COMPLETE     = "on_lucky_event_complete";
    public const string ON_LUCKY_EVENT_EXPIRED      = "on_lucky_event_expired";
    public const string ON_PLAYER_PRESTIGE_COMPLETE = "on_player_prestige_complete";
    public const string ON_PLAYER_RESOURCE_CHANGED  = "on_player_resource_changed";
    public const string ON_POPUP_DISMISS            = "on_popup_dismiss";
    public const string ON_POPUP_SHOW               = "on_popup_show";
    /// <summary>
    /// ON_PRODUCT_PURCHASED is its own name, separate from the three purchase names that follow it.
    /// </summary>
    public const string ON_PRODUCT_PURCHASED        = "on_product_purchased";
    public const string ON_PURCHASE_FAILED          = "on_purchase_failed";
    public const string ON_PURCHASE_INITIATED       = "on_purchase_initiated";
    public const string ON_PURCHASE_SUCCESSFUL      = "on_purchase_successful";
    public const string ON_SCREEN_SHOW              = "on_screen_show";
    public const string ON_TUTORIAL_DISMISS         = "on_tutorial_dismiss";
    public const string ON_TUTORIAL_SHOW            = "on_tutorial_show";
}
