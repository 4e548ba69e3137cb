using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// A sale switches its listed offers on or off together with its own activate_internal or
/// deactivate_internal.
/// </summary>
public abstract class IAPSale : MonoBehaviour, IIAPSale {

	[SerializeField]
	private string m_sale_name;
	public string SaleName {
		get {
			return m_sale_name;
		}
	}

	[SerializeField]
	List<string> m_sales_to_disable = new List<string>();	//these sales are indexed by their SaleName attribute (that has display name and doesn't have to match their class name!)
	[SerializeField]
	List<string> m_sales_to_enable = new List<string>();	//these sales are indexed by their SaleName attribute (that has display name and doesn't have to match their class name!)

	public abstract bool should_activate();

	public void activate()
	{
		List<IAPOffer> offers_to_disable = null;	//have to do this client side for two reasons, a) in case some Sale wants to actually check the state of which IAPOffers are enabled in deactivate_internal {based on prerequisite} before disabling / enabling those offers along with its own changes, and b) because if we handle this internally we have to make a push model instead of a pull model for event handling, and I don't want to be beholden to the concept of IAPSales existing to properly handle this event AND it decouples IAPOffer from IAPSale just a little bit more
		List<IAPOffer> offers_to_enable = null;
		// If any name is unknown or listed on both sides, no offer changes and activate_internal
		// is not called.
		if (!names_to_offers(out offers_to_disable, out offers_to_enable))
			return;

		foreach (IAPOffer offer_to_disable in offers_to_disable) {
			offer_to_disable.OfferEnabled = false;
		}
		foreach (IAPOffer offer_to_enable in offers_to_enable) {
			offer_to_enable.OfferEnabled = true;
		}

		activate_internal();
	}

	/// <summary>
	/// Exact inverse of activate: offers it disabled are enabled again, and the reverse.
	/// </summary>
	public void deactivate()
	{
		List<IAPOffer> offers_to_disable = null;
		List<IAPOffer> offers_to_enable = null;
		if (!names_to_offers(out offers_to_disable, out offers_to_enable))
			return;

		foreach (IAPOffer offer_to_disable in offers_to_disable) {
			offer_to_disable.OfferEnabled = true;
		}
		foreach (IAPOffer offer_to_enable in offers_to_enable) {
			offer_to_enable.OfferEnabled = false;
		}

		deactivate_internal();
	}

	/// <summary>
	/// All-or-nothing: both outputs stay null unless every name resolves through get_offer_by_name
	/// and no offer appears on both lists. Empty lists pass.
	/// </summary>
	private bool names_to_offers(out List<IAPOffer> offers_to_disable, out List<IAPOffer> offers_to_enable)
	{
		offers_to_enable = null;
		offers_to_disable = null;
		List<IAPOffer> offers_to_disable_tmp = m_sales_to_disable.Select(x => { return IAPManager.Instance.get_offer_by_name(x); }).ToList();
		if (offers_to_disable_tmp.Contains(null)) {
			int index_of_first_null = offers_to_disable_tmp.IndexOf(null);
			return false;
		}
		List<IAPOffer> offers_to_enable_tmp = m_sales_to_enable.Select(x => { return IAPManager.Instance.get_offer_by_name(x); }).ToList();
		if (offers_to_enable_tmp.Contains(null)) {
			int index_of_first_null = offers_to_enable_tmp.IndexOf(null);
			return false;
		}
		IEnumerable<IAPOffer> intersections = offers_to_disable_tmp.Intersect(offers_to_enable_tmp);
		if (intersections.Count() > 0) {//you can't disable an offer and enable it again at the same time, what exactly did you expect would and / or should happen here???
			foreach (IAPOffer offer in intersections) {

			}

			return false;
		}
		offers_to_disable = offers_to_disable_tmp;
		offers_to_enable = offers_to_enable_tmp;
		return true;
	}

	protected abstract void activate_internal();

	protected abstract void deactivate_internal();
}
