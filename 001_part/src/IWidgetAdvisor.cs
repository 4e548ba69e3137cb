/*
 * Contract for widgets that expose an advisor, its portrait and an attach transform, with calls to
 * set, reset and refresh the portrait.
 */
using UnityEngine;

public interface IWidgetAdvisor
{
	AdvisorBase Advisor
	{
		get;
	}

	AdvisorPortrait AdvisorPortrait
	{
		get;
	}

	Transform PortraitAttach
	{
		get;
	}

	void refresh_portrait();

	void reset_portrait();

	void set_portrait(AdvisorPortrait portrait = null);
}
