/*
 * Shows one franchise's gilded upgrades: its name and icon, progress within the current tier,
 * upgrade cost, income bonus, and the tier and palette displays. populate sets Franchise and
 * counts the levels reached in the current tier, and refresh redraws every display from Franchise
 * and those counts. An upgrade click buys the next level when the player holds enough currency, or
 * otherwise opens a currency offer. purchase raises the level and starts a coroutine that fills
 * the bar, recounts against the new tier and, if a tier was crossed, reveals the newly unlocked
 * palette. A palette-change event refreshes the widget only when it concerns this franchise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetGoldEmpireFranchise : MonoBehaviour
{
	/// <summary>
	/// Fill amount added per second, so an empty bar fills completely in one second.
	/// </summary>
	private const float PROGRESS_BAR_FILL_SPEED = 1f;



	[SerializeField]
	private UIButton m_button_upgrade;
	[SerializeField]
	private GameObject m_display_max;
	[SerializeField]
	private GameObject m_display_upgrade_milestone;
	[SerializeField]
	private GameObject m_display_upgrade_standard;
	[SerializeField]
	private Transform m_flyoff_orgin;
	[SerializeField]
	private WidgetIcon2D m_icon_franchise;
	[SerializeField]
	private UILabel m_label_income_bonus;
	[SerializeField]
	private UILabel m_label_name;
	[SerializeField]
	private UILabel m_label_progress;
	[SerializeField]
	private UISprite m_progress_bar;
	[SerializeField]
	private UISprite m_sprite_advisor_income;
	[SerializeField]
	private GameObject[] m_displays_locked;
	[SerializeField]
	private GameObject[] m_displays_next_tier;
	[SerializeField]
	private GameObject[] m_displays_selected;
	[SerializeField]
	private GameObject[] m_displays_unlocked;
	[SerializeField]
	private UILabel[] m_label_cost;
	[SerializeField]
	private UISprite[] m_sprite_advisor_cost;

	/// <summary>
	/// Levels gained since the start of the tier passed to update_level_progress.
	/// </summary>
	private int m_level_progress;
	/// <summary>
	/// Levels from the start of that tier to the start of the next; get_progress divides progress
	/// by this.
	/// </summary>
	private int m_level_goal;

	public BuildingFranchise Franchise
	{
		get;
		private set;
	}



	/// <summary>
	/// Index into m_displays_selected for each palette.
	/// </summary>
	private readonly Dictionary<PaletteType, int> PALETTE_INDEX = new Dictionary<PaletteType, int>
	{
		{ PaletteType.Default, 0 },
		{ PaletteType.Gold, 1 },
		{ PaletteType.Platinum, 2 }
	};
	/// <summary>
	/// Invalid maps to -1 so that no display index matches it in refresh or in the coroutine.
	/// </summary>
	private readonly Dictionary<TierType, int> TIER_TYPE_INDEX = new Dictionary<TierType, int>
	{
		{ TierType.Invalid, -1 },
		{ TierType.None, 0 },
		{ TierType.Gold, 1 },
		{ TierType.Platinum, 2 }
	};



	public void on_palette_click()
	{
		// Palette selection is blocked while any tutorial runs.
		if (TutorialManager.is_any_active())
		{
			return;
		}
		PopupManager.show<PopupGoldEmpirePaletteSelect>(new object[] { Franchise, UIShowSource.WidgetGoldEmpireFranchiseButtonPalette });
	}

	public void on_upgrade_click()
	{
		// The price is for the next level, GildedLevel + 1.
		double upgrade_cost = Franchise.Definition.get_gilded_upgrade_cost(Franchise.GildedLevel + 1);
		if (PlayerResourceManager.has_amount(PlayerResourceType.CurrencyGoldEmpire, upgrade_cost))
		{
			purchase();
		}
		else
		{
			PopupManager.show<PopupCurrencyGoldEmpireOffer>(new object[] { UIShowSource.WidgetGoldEmpireFranchiseButtonUpgrade });
		}
	}

	public void populate(BuildingFranchise franchise)
	{
		Franchise = franchise;
		if (Franchise == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		NGUITools.SetActive(gameObject, true);
		UIHelper.set_value(m_label_name, Franchise.DisplayName);
		m_icon_franchise.change_sprite(Franchise.Definition.SpriteName);
		// The bar is set at once here; it is animated only after a purchase.
		update_level_progress(Franchise.Definition.get_gilded_tier(Franchise.GildedLevel));
		m_progress_bar.fillAmount = get_progress();
	}

	public void refresh()
	{
		if (Franchise == null)
		{
			return;
		}



		TierType current_tier_type = Franchise.Definition.get_gilded_tier(Franchise.GildedLevel);
		// None leads to Gold and Gold to Platinum; Platinum or any other tier has no next tier and
		// gets Invalid.
		TierType next_tier_type = current_tier_type == TierType.None ? TierType.Gold : current_tier_type == TierType.Gold ? TierType.Platinum : TierType.Invalid;

		// At the maximum level the max display shows and the progress label reads complete instead
		// of a count.
		m_button_upgrade.IsAvailable = (Franchise.GildedLevel < Franchise.Definition.MaxGildedLevel);
		NGUITools.SetActive(m_display_max, !m_button_upgrade.IsAvailable);
		double upgrade_cost = Franchise.Definition.get_gilded_upgrade_cost(Franchise.GildedLevel + 1);
		UIHelper.set_value(m_label_cost, upgrade_cost);
		// Base bonus first; it is replaced below when advisor perks raise the multiplier above 1.
		UIHelper.set_loc(m_label_income_bonus, "PHRASE_PROFITS_DELTA", StringDefinitions.build_percent(Franchise.GildedIncomeBonus));
		UIHelper.set_value(m_label_progress, m_button_upgrade.IsAvailable ? StringDefinitions.build_progress(m_level_progress, m_level_goal) : Localization.Get("LABEL_COMPLETE"));



		bool is_milestone = Franchise.Definition.is_end_of_gilded_tier(Franchise.GildedLevel);
		NGUITools.SetActive(m_display_upgrade_milestone, is_milestone);
		NGUITools.SetActive(m_display_upgrade_standard, !is_milestone);
		NGUITools.SetActive(m_sprite_advisor_income, false);
		// Cost perks are checked with TierType.Invalid instead of per tier, and only switch the
		// cost advisor icons on or off.
		bool applicable_noncompounding = AdvisorManager.is_any_perk_active(new [] { PerkType.GoldEmpireMilestoneCost, PerkType.GoldEmpireUpgradeCost }, Franchise.LineageType, Franchise.KingdomType, Franchise.Definition, TierType.Invalid);
		NGUITools.SetActive(m_sprite_advisor_cost, applicable_noncompounding);
		double compounding_income_bonus = 1d;
		// Perk values multiply for each tier reached. For example, Gold 1.1 and Platinum 1.2 at
		// Platinum give 1.32, so the label shows GildedIncomeBonus × 1.32. The Platinum bound skips
		// out-of-range tiers.
		if (current_tier_type >= TierType.Gold && current_tier_type <= TierType.Platinum)
		{
			compounding_income_bonus *= AdvisorManager.get_total_value(PerkType.GoldEmpireIncome, Franchise.LineageType, Franchise.KingdomType, Franchise.Definition, TierType.Gold);
		}
		if (current_tier_type >= TierType.Platinum && current_tier_type <= TierType.Platinum)
		{
			compounding_income_bonus *= AdvisorManager.get_total_value(PerkType.GoldEmpireIncome, Franchise.LineageType, Franchise.KingdomType, Franchise.Definition, TierType.Platinum);
		}
		if (compounding_income_bonus > 1d)
		{
			NGUITools.SetActive(m_sprite_advisor_income, true);
			UIHelper.set_loc(m_label_income_bonus, "PHRASE_PROFITS_DELTA", StringDefinitions.build_percent(Franchise.GildedIncomeBonus * compounding_income_bonus));
		}



		// Display i marks tier i + 1: at None the next tier is Gold (index 1), so display 0 shows;
		// at Platinum the next is Invalid (-1), so none shows.
		for (int display_index = 0; display_index < m_displays_next_tier.Length; display_index++)
		{
			NGUITools.SetActive(m_displays_next_tier[display_index], display_index + 1 == TIER_TYPE_INDEX[next_tier_type]);
		}
		// Display i is locked while the current tier index is below i, so at Gold (1) only display
		// 2 stays locked; unlocked displays are hidden here and shown only by the coroutine's
		// reveal.
		for (int display_index = 0; display_index < m_displays_locked.Length; display_index++)
		{
			NGUITools.SetActive(m_displays_locked[display_index], (TIER_TYPE_INDEX[current_tier_type] < display_index));
			NGUITools.SetActive(m_displays_unlocked[display_index], false);
		}
		for (int display_index = 0; display_index < m_displays_selected.Length; display_index++)
		{
			NGUITools.SetActive(m_displays_selected[display_index], display_index == PALETTE_INDEX[Franchise.ActivePalette]);
		}
	}

	private float get_progress()
	{
		// A goal of zero shows a full bar rather than dividing by zero.
		return m_level_goal == 0 ? 1f : (float)m_level_progress / m_level_goal;
	}

	/// <summary>
	/// Input to the screen stays off while the bar fills and again during the unlock animation.
	/// </summary>
	private IEnumerator fill_progress_bar_coroutine(bool tier_upgraded)
	{
		ScreenGoldEmpire screen = ScreenManager.get<ScreenGoldEmpire>();
		// Without the screen nothing animates, and the counts stay measured against the tier
		// before the purchase.
		if (screen == null)
		{
			yield break;
		}
		screen.disable_input(this);

		float target_fill_amount = get_progress();
		// The bar only grows; if the target is below the current fill the loop is skipped and the
		// next line sets it.
		while (m_progress_bar.fillAmount < target_fill_amount)
		{
			m_progress_bar.fillAmount = Mathf.Min(target_fill_amount, m_progress_bar.fillAmount + PROGRESS_BAR_FILL_SPEED * Time.deltaTime);
			yield return null;
		}
		m_progress_bar.fillAmount = target_fill_amount;

		// The counts are rebuilt against the tier of the new level, so after a tier change the bar
		// restarts from that tier.
		TierType tier_type = Franchise.Definition.get_gilded_tier(Franchise.GildedLevel);
		update_level_progress(tier_type);
		refresh();

		screen.enable_input(this);

		// The palette reveal runs only when the purchase changed the tier.
		if (!tier_upgraded || tier_type == TierType.Invalid)
		{
			yield break;
		}

		int index = TIER_TYPE_INDEX[tier_type];
		// Hides the new tier's selection marker while the reveal plays; it is shown again after
		// the unlock animation.
		NGUITools.SetActive(m_displays_selected[index], false);

		PopupManager.show<PopupGoldEmpirePaletteReveal>(new object[] { Franchise, UIShowSource.WidgetGoldEmpireFranchiseButtonPurchase });
		yield return UIManager.WAIT_FOR_UI_REFRESH;
		// After one UI refresh the bar drops to the progress within the new tier.
		m_progress_bar.fillAmount = get_progress();

		PopupGoldEmpirePaletteReveal popup = PopupManager.get<PopupGoldEmpirePaletteReveal>();
		// Waits until the reveal popup is closed, then blocks input again for the unlock effect.
		while (popup != null && popup.IsShowing)
		{
			yield return UIManager.WAIT_FOR_UI_REFRESH;
		}
		screen.disable_input(this);

		NGUITools.SetActive(m_displays_unlocked[index], true);
		ParticleSystem[] particles = m_displays_unlocked[index].GetComponentsInChildren<ParticleSystem>(true);
		UIHelper.play(particles);
		UITweener[] tweens = m_displays_unlocked[index].GetComponentsInChildren<UITweener>(true);
		UITweener final_tween = UIHelper.play(tweens, true, true);
		// Waits as long as the tween returned by UIHelper.play lasts before restoring the
		// displays.
		yield return new WaitForSeconds(UIHelper.get_duration(final_tween));

		NGUITools.SetActive(m_displays_selected[index], true);
		NGUITools.SetActive(m_displays_unlocked[index], false);
		screen.enable_input(this);
	}

	private void purchase()
	{
		BuildingDefinitionFranchise franchise_definition = Franchise.Definition;
		TierType tier_type_previous = franchise_definition.get_gilded_tier(Franchise.GildedLevel);
		Franchise.upgrade_gilded_level();
		// Counts are taken against the previous tier so the bar fills toward that tier's end; for
		// example, if Gold starts at level 10, going from 9 to 10 gives 10 of 10 and a full bar
		// before the coroutine recounts against Gold.
		update_level_progress(tier_type_previous);
		TierType tier_type_current = franchise_definition.get_gilded_tier(Franchise.GildedLevel);
		// The flag is true only when the tier before and after the upgrade differ.
		StartCoroutine(fill_progress_bar_coroutine(!(tier_type_previous == tier_type_current)));
		FlyoffManager.show_flyoff<FlyoffTextUp>(new Choreography.Options
		{
			ShowDelay = 0f,
			ChoreographyOrigin = m_flyoff_orgin,
			Text = Localization.Format("PHRASE_PROFITS_DELTA", StringDefinitions.build_percent(GoldEmpireManager.IncomeCoefficient))
		});
	}

	private void update_level_progress(TierType tier_type)
	{
		BuildingDefinitionFranchise franchise_definition = Franchise.Definition;
		TierType tier_type_goal = tier_type == TierType.None ? TierType.Gold : tier_type == TierType.Gold ? TierType.Platinum : TierType.Invalid;
		int tier_level_start = franchise_definition.get_gilded_level(tier_type);
		int tier_level_end = franchise_definition.get_gilded_level(tier_type_goal);
		// Progress and goal come from the levels at which this tier and the next one begin.
		m_level_progress = Franchise.GildedLevel - tier_level_start;
		m_level_goal = tier_level_end - tier_level_start;
	}

	private void on_franchise_palette_changed_listener(BuildingFranchise building, PaletteType palette_previous, PaletteType palette_current)
	{
		if (building == Franchise)
		{
			refresh();
		}
	}

	private void Awake()
	{
		// Palette changes from any franchise reach this listener, which filters by Franchise.
		BuildingFranchise.on_franchise_palette_changed_event += on_franchise_palette_changed_listener;
	}
}
