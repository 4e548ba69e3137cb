/*
 * Offers a shop purchase of another copy of an advisor and previews the gain at the next level.
 * The popup shows the passive bonus gain and, for each perk, its value gain, description and icon.
 * Closing it with the dismiss button sets IsDeclined. The shop button opens the shop on the
 * single-advisor variant and raises a static event.
 */
using System;
using UnityEngine;

public class PopupAdvisorProductAvailable : PopupBase
{
	// Events
	public static event Action on_shop_click_event;

	// Fields (With flags)
	[SerializeField]
	private WidgetScrollableAdvisor m_widget_advisor;
	[SerializeField]
	private WidgetStarRarity m_widget_star_rarity;
	[SerializeField]
	private UIGrid m_grid_perk_labels;
	[SerializeField]
	private UIGrid m_grid_perk_sprites;
	[SerializeField]
	private UILabel m_label_passive;
	[SerializeField]
	private UILabel m_label_passive_delta;
	[SerializeField]
	private UILabel[] m_label_perk_description;
	[SerializeField]
	private UILabel[] m_label_perk_value_delta;

	/// <summary>
	/// Perk icons in the perk sprite grid, in sorted order, collected once in Awake.
	/// </summary>
	private WidgetIcon2D[] m_sprites_perks;

	/// <summary>
	/// Perk values at the advisor's current level, scaled to percent where the perk is a
	/// percentage.
	/// </summary>
	private double[] m_perk_values_current;

	/// <summary>
	/// Perk values at the next level, scaled the same way as the current values.
	/// </summary>
	private double[] m_perk_values_next;

	// Properties
	public AdvisorBase Advisor
	{
		get;
		private set;
	}

	/// <summary>
	/// True only after the dismiss button closes the popup; reset each time the popup is shown.
	/// </summary>
	public bool IsDeclined
	{
		get;
		private set;
	}

	// Methods
	public override void show(params object[] args)
	{
		if (0 < args.Length)
		{
			this.invoke_show(args.get<AdvisorBase>(), args);
		}
		else
		{
		}
	}

	public override void on_dismiss_click()
	{
		this.IsDeclined = true;
		base.on_dismiss_click();
	}

	public void on_shop_click()
	{
		this.dismiss();
		ScreenManager.show<ScreenShop>(new object[]
		{
			ProductShop.ProductVariantShop.AdvisorOne,
			UIShowSource.PopupAdvisorProductAvailableButton
		});
		if (null != PopupAdvisorProductAvailable.on_shop_click_event)
		{
			PopupAdvisorProductAvailable.on_shop_click_event();
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Without an advisor there is nothing to preview, so the popup closes at once.
		if (this.Advisor == null)
		{
			this.dismiss();
			return;
		}
		this.calculate_perks();
		double total_value = this.Advisor.get_total_value(PerkType.AdvisorPassiveBonus, LineageType.Invalid, KingdomType.Invalid, null, TierType.Invalid);
		// Passive bonus is the level bonus plus the advisor's passive bonus perk total, as a
		// percentage. E.g. a level bonus of 0.05 at this level and 0.06 at the next, plus 0.02,
		// gives 7 and 8, shown as a "+1%" gain and an "8%" total.
		double num = (AdvisorManager.get_level_bonus(this.Advisor.Level) + total_value) * 100.0;
		double num2 = (AdvisorManager.get_level_bonus(this.Advisor.Level + 1) + total_value) * 100.0;
		UIHelper.set_value(this.m_label_passive_delta, string.Format("+{0}%", StringDefinitions.double_to_string(num2 - num, 2, true)));
		UIHelper.set_value(this.m_label_passive, string.Format("{0}%", StringDefinitions.double_to_string(num2, 2, true)));
		this.m_widget_advisor.populate(this.Advisor);
		// All perk rows are hidden first, then one row per perk is shown, so the label and sprite
		// arrays must hold at least as many entries as the advisor has perks.
		NGUITools.SetActive(this.m_label_perk_description, false);
		NGUITools.SetActive(this.m_label_perk_value_delta, false);
		NGUITools.SetActive(this.m_sprites_perks, false);
		for (int i = 0; i < this.Advisor.Perks.Length; i++)
		{
			NGUITools.SetActive(this.m_label_perk_description[i], true);
			NGUITools.SetActive(this.m_label_perk_value_delta[i], true);
			NGUITools.SetActive(this.m_sprites_perks[i], true);
			// Gain for this perk between the current and next level, already scaled by
			// calculate_perks.
			double num4 = this.m_perk_values_next[i] - this.m_perk_values_current[i];
			UIHelper.set_value(this.m_label_perk_value_delta[i], string.Format("+{0}", StringDefinitions.double_to_string(num4, 2, true)));
			UIHelper.set_value(this.m_label_perk_description[i], this.Advisor.Perks[i].get_description(this.Advisor.Level + 1));
			this.m_sprites_perks[i].change_sprite(this.Advisor.Perks[i].SpriteName, null);
		}
		if (null != this.m_widget_star_rarity)
		{
			this.m_widget_star_rarity.populate(this.Advisor.Rarity);
		}
		this.m_grid_perk_labels.Reposition();
		this.m_grid_perk_sprites.Reposition();
	}

	/// <summary>
	/// Fills both value arrays with each perk's value at the current level and the next level.
	/// Percentage perks are multiplied by 100, so 0.1 becomes 10.
	/// </summary>
	private void calculate_perks()
	{
		int num = this.Advisor.Perks.Length;
		this.m_perk_values_current = new double[num];
		this.m_perk_values_next = new double[num];

		for (int i = 0; i < num; i++)
		{
			this.m_perk_values_current[i] = this.Advisor.Perks[i].get_value(this.Advisor.Level);
			this.m_perk_values_next[i] = this.Advisor.Perks[i].get_value(this.Advisor.Level + 1);
			if (this.Advisor.Perks[i].IsPercent)
			{
				this.m_perk_values_current[i] *= 100.0;
				this.m_perk_values_next[i] *= 100.0;
			}
		}
	}

	private void invoke_show(AdvisorBase advisor, params object[] args)
	{
		// A new showing starts undeclined and stores the advisor before base.show runs
		// on_show_start.
		this.IsDeclined = false;
		this.Advisor = advisor;
		base.show(args);
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_sprites_perks = GameHelper.get_sorted_components_in_direct_children<WidgetIcon2D>(this.m_grid_perk_sprites, true);
	}
}
