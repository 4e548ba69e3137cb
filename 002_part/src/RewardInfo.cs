/// <summary>
/// One reward report of an incentivized ad or offer wall, handed to the listeners by reference.
/// </summary>
public struct RewardInfo
{
    public string m_provider_name;
    public string m_placement_alias;
    public string m_placement_id;
    public bool m_is_offerwall;
    public int m_reward_amount;
    public string m_failure_reason;
    public string m_reward_name;

    public RewardInfo(string provider_name, string placement_alias, string placement_id = null, bool is_offerwall = false, int reward_amount = 1, string failure_reason = null, string reward_name = null)
    {
        m_provider_name = provider_name;
        m_placement_alias = placement_alias;
        m_placement_id = placement_id;
        m_is_offerwall = is_offerwall;
        m_reward_amount = reward_amount;
        m_failure_reason = failure_reason;
        m_reward_name = reward_name;
    }
}
