/*
 * Product pack popup that describes the advisor's lucky event potency for the active lineage, if
 * the pack's advisor has any.
 */
using UnityEngine;

public class PopupAdvisorProductLuckyEvent : PopupProductPack
{
	// Fields (With flags)
	[SerializeField]
	private UILabel m_label_description;

	// Methods
	protected override void on_show_start()
	{
		base.on_show_start();
		// Cleared first so the label stays empty when there is no advisor or no positive potency.
		UIHelper.set_value(this.m_label_description, string.Empty);
		if (null == this.Product.Advisor)
		{
			return;
		}
		double total_value = this.Product.Advisor.get_total_value(PerkType.LuckyEventPotency, KingdomManager.ActiveLineage, KingdomType.Invalid, null, TierType.Invalid);
		// Zero or negative potency leaves the description empty.
		if (total_value <= 0.0)
		{
			return;
		}
		UIHelper.set_loc(this.m_label_description, "PHRASE_ADVISOR_PRODUCT_LUCKY_EVENT", new object[]
		{
			this.Product.Advisor.DisplayName,
			StringDefinitions.double_to_string(total_value, 2, true)
		});
	}
}
