/*
 * Shows when the player lacks crate keys. Each time it is shown, it chooses between the default
 * and offer wall displays from an AB flag, and among the Facebook connect, inbox and request
 * displays from the login state and any pending requests.
 */
using UnityEngine;

public class PopupNotEnoughCrateKey : PopupBase
{
	[SerializeField] private GameObject m_display_default;
	[SerializeField] private GameObject m_display_iron_source;
	[SerializeField] private GameObject[] m_display_facebook_connect;
	[SerializeField] private GameObject[] m_display_facebook_inbox; 
	[SerializeField] private GameObject[] m_display_facebook_request;

	public void on_add_keys_click()
	{
		on_add_keys_click(UIShowSource.PopupNotEnoughCrateKeyButtonCrateKey);
	}

	public void on_facebook_request_click()
	{
		show_facebook_request(PlayerResourceType.CrateKey);
	}

	/// <summary>
	/// The popup dismisses itself first. It then opens the reward vault if offer wall points are
	/// available, and otherwise falls back to the base offer wall action.
	/// </summary>
	public override void on_iron_source_click()
	{
		dismiss();

		if(IncentivizeManager.has_points(IncentType.IronSource))
		{
			PopupManager.show<PopupRewardVault>(IncentType.IronSource, UIShowSource.PopupNotEnoughCrateKeyButtonIronSource);
		}
		else
		{
			base.on_iron_source_click();
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		NGUITools.SetActive(m_display_default, !ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value);
		NGUITools.SetActive(m_display_iron_source, ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value);
		NGUITools.SetActive(m_display_facebook_connect, !GCFacebookManager.Instance.IsLoggedIn);
		// The inbox display needs a login and pending requests; the request display needs a login
		// and no pending requests.
		NGUITools.SetActive(m_display_facebook_inbox, GCFacebookManager.Instance.IsLoggedIn && GCFacebookManager.Instance.AreRequestsPending);
		NGUITools.SetActive(m_display_facebook_request, GCFacebookManager.Instance.IsLoggedIn && !GCFacebookManager.Instance.AreRequestsPending);
	}
}
