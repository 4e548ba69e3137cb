/*
 * Meets the banner and interstitial contracts without calling any ad network. Banner enable always
 * reports success, interstitial has_cached always reports false, get_identity returns
 * "SampleAdapter" and every other member is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public sealed class SampleAdapter : AdWrapperBase, IBanner, IInterstitial
{
	public SampleAdapter(){}

	#region IInterstitial
	void IInterstitial.show(string placement_alias, string placement_id)
	{}

	void IInterstitial.cache(string placement_alias, string placement_id)
	{}

	bool IInterstitial.has_cached(string placement_id)
	{
		return false;
	}

	void IInterstitial.on_pause()
	{}

	void IInterstitial.on_unpause()
	{}

	void IInterstitial.on_quit()
	{}
	#endregion

	#region IBanner
	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
		// Reports success even though no banner is created, so callers will treat the banner as
		// enabled.
		return true;
	}

	void IBanner.disable()
	{}

	void IBanner.show()
	{}

	void IBanner.hide(){}

	void IBanner.next(){}
	#endregion



	public override string get_identity()
	{
		return "SampleAdapter";
	}

	public override void initialize(string callback_handler)
	{}

	public override void shutdown()
	{}

	public override void enable_test_mode()
	{}

	public override void create_platform_banner(Dictionary<string, object> value_table)
	{
	}
	public override void create_platform_interstitial(Dictionary<string, object> value_table)
	{}
}
