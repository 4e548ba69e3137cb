/*
 * Bridges the ad system's incentivized and interstitial interfaces to GCIronSource calls, and
 * routes any placement whose id contains an offerwall marker to the offerwall instead of rewarded
 * video. On a device, initialize must run first. It hands GCIronSource the callback handler and
 * initializes each enabled ad type. When the offerwall is enabled, it also starts a coroutine that
 * keeps calling check_offerwall_account. Both show methods share state with that coroutine by
 * resetting its heartbeat index, so polling restarts at the shortest interval and backs off again
 * after an ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class IronSourceAdapter : AdWrapperBase, IIncentivized, IInterstitial
{
	const string GET_POINTS_HEARTBEAT_COROUTINE_NAME = "get_points_heartbeat_coroutine";
	const string DEFAULT_OFFERWALL_PLACEMENT = "offerwall";
	const string DEFAULT_OFFERWALL_PLACEMENT_SNAKE = "offer_wall";

	#region IIncentivized
	void IIncentivized.show(string placement_alias, string placement_id)
	{
        // Reset the heartbeat. Makes sure we get the updated points after the ad completes.
        m_heartbeat_index = 0;
        m_heartbeat_elapsed = 0.0f;

		// The match is a case-insensitive substring test. For example, "Main_OfferWall" lowercases
		// to "main_offerwall", which contains "offerwall", so it opens the offerwall. A null
		// placement_id throws at ToLower.
		if ((placement_id.ToLower().Contains(DEFAULT_OFFERWALL_PLACEMENT)) || (placement_id.ToLower().Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE)))
        {
            GCIronSource.show_offerwall(placement_alias);
        }
        else
        {
            // The same request call is used by cache, which differs only in passing true as the
            // last argument.
            GCIronSource.request_incentivized(placement_alias, placement_id, false);
        }
    }

    void IIncentivized.cache(string placement_alias, string placement_id)
    {
        // There is no offerwall cache function, and no need for it. Just ignore the request.
		if ((placement_id.ToLower().Contains(DEFAULT_OFFERWALL_PLACEMENT)) || (placement_id.ToLower().Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE)))
		{
        }
        else
        {
            GCIronSource.request_incentivized(placement_alias, placement_id, true);
        }
	}

	bool IIncentivized.has_cached(string placement_id)
	{
        if (placement_id.ToLower().Contains(DEFAULT_OFFERWALL_PLACEMENT) || placement_id.ToLower().Contains(DEFAULT_OFFERWALL_PLACEMENT_SNAKE))
        {
            // There is no cache function for offerwall, so these should always return false
            return false;
        }
        else
        {
            // The answer does not depend on placement_id: every non-offerwall id gets the same
            // result from has_cached_incentivized.
            return (GCIronSource.has_cached_incentivized());
        }
    }

    void IIncentivized.on_pause()
    {}

    void IIncentivized.on_unpause()
    {}

    void IIncentivized.on_quit()
    {}
    #endregion

    #region IInterstitial
    void IInterstitial.show(string placement_alias, string placement_id)
	{
        // Reset the heartbeat. Makes sure we get the updated points after the ad completes.
        m_heartbeat_index = 0;
        m_heartbeat_elapsed = 0.0f;

        GCIronSource.request_interstitial(placement_alias, placement_id, false);
	}

	void IInterstitial.cache(string placement_alias, string placement_id)
	{
        GCIronSource.request_interstitial(placement_alias, placement_id, true);
    }

	bool IInterstitial.has_cached(string placement_id)
	{
        return (GCIronSource.has_cached_interstitial());
    }


	void IInterstitial.on_pause()
	{}

	void IInterstitial.on_unpause()
	{}

	void IInterstitial.on_quit()
	{}
    #endregion



    public override string get_identity()
	{
		return "IronSource";
	}

	public override void initialize(string callback_handler)
	{
        // In the editor, nothing is initialized and the heartbeat coroutine is never started.
        if (Application.isEditor)
        {
            return;
        }

        // The user GUID is passed to init as the external user id.
        string external_user_id = UserIDs.get_user_id(UserIDType.UserGUID);

        // Set the heartbeat index to the end of the list, so requests are sent at the longest interval
        m_heartbeat_index = m_get_points_heartbeat_seconds.Length - 1;

        GCIronSource.set_callback_handler(callback_handler);

        if (Debug.isDebugBuild) 
		{
			GCIronSource.enable_logging();
		}
    
        GCIronSource.init(AppIDs.get_string_id(ValidAppIDs.IronSourceAppKey), external_user_id);

        if (m_offer_wall_enabled)
        {
            GCIronSource.init_offerwall();
            // The coroutine is registered only on this path. With the offerwall disabled, nothing
            // polls the account, even though show still resets the index.
            CoroutineManager.Instance.start_coroutine(this, GET_POINTS_HEARTBEAT_COROUTINE_NAME, get_points_heartbeat_coroutine());
            s_offerwall_initialized = true;
        }

        if (m_incent_video_enabled)
        {
            GCIronSource.init_rewarded_video();
            s_incent_video_initialized = true;
        }

        if (m_interstitial_enabled)
        {
            GCIronSource.init_interstitial();
            s_interstitial_initialized = true;
        }
    }

	public override void shutdown()
	{}

	public override void enable_test_mode()
	{}

	public override void create_platform_interstitial(Dictionary<string, object> value_table)
	{}

	public override void create_platform_incentivized(Dictionary<string, object> value_table)
	{}

	public override void create_platform_banner(Dictionary<string, object> value_table)
	{
	}

    #region Heartbeat
    /// <summary>
    /// Intervals in seconds, indexed by m_heartbeat_index. The array must hold at least one entry,
    /// since an empty array makes Length - 1 equal -1 and the coroutine's lookup then throws.
    /// </summary>
    [SerializeField] float[] m_get_points_heartbeat_seconds = new float[] { 1f, 2f, 4f, 8f, 10f, 15f };

    int m_heartbeat_index = 5;
    /// <summary>
    /// Seconds waited since the last show, increased before each wait.
    /// </summary>
    float m_heartbeat_elapsed = 0;

    void send_get_points_request()
    {
        GCIronSource.check_offerwall_account();
    }

    IEnumerator get_points_heartbeat_coroutine()
    {

        while (true)
        {
            // The index is captured before it advances, so this pass waits on the current step.
            // After show sets the index to 0, the waits run 1, 2, 4, 8 and 10 seconds, then 15 on
            // every later pass, because the index stops at the last entry.
            int current_index = m_heartbeat_index;

            if (m_heartbeat_index < m_get_points_heartbeat_seconds.Length - 1)
            {
                m_heartbeat_index++;
            }

            m_heartbeat_elapsed += m_get_points_heartbeat_seconds[current_index];

            // Resetting the index in show does not cut short a wait already in progress. Right
            // after a show, the coroutine still finishes its current wait (up to 15 s with the
            // default array) before the 1-second step begins.
            yield return new WaitForSeconds(m_get_points_heartbeat_seconds[current_index]);

            // The account check follows each wait, so the first check after a show comes only when
            // the pending wait ends.
            send_get_points_request();
        }
    }
    #endregion

	#region Fields
    static bool s_incent_video_initialized = false;
    static bool s_interstitial_initialized = false;
    static bool s_offerwall_initialized = false;


    [SerializeField] bool m_offer_wall_enabled = true;
    [SerializeField] bool m_incent_video_enabled = true;
    [SerializeField] bool m_interstitial_enabled = true;
    #endregion
}
