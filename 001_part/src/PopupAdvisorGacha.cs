/*
 * Gacha shop popup for advisors of the active lineage. It shows unlock progress for the lineage
 * and the festival, plus a two-widget showcase that keeps swapping through eligible advisors.
 * Awake builds the showcase list and finds the widgets. On show, the popup shuffles that list into
 * the widgets, starts the swap coroutine, fills the labels and starts the timer. The timer follows
 * the first gacha product and falls back to the festival's remaining time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupAdvisorGacha : PopupProducts
{
	// Fields (With flags)
	[SerializeField]
	private AdvisorRarity m_min_showcase_rarity;
	[SerializeField]
	private WidgetFeatureInfo m_widget_probability;
	[SerializeField]
	private GameObject m_display_festival;
	[SerializeField]
	private GameObject m_display_showcase;
	[SerializeField]
	private UILabel m_label_advisor_count;
	[SerializeField]
	private UILabel m_label_advisors;
	[SerializeField]
	private UILabel m_label_description;
	[SerializeField]
	private UILabel m_label_festival_count;
	[SerializeField]
	private UILabel m_label_title;
	[SerializeField]
	private UILabel m_label_timer_festival;
	[SerializeField]
	private float m_showcase_delay;
	/// <summary>
	/// Includes inactive children, so widgets hidden by an earlier showing are still found and can
	/// be repopulated.
	/// </summary>
	private WidgetScrollableAdvisorShowcase[] m_showcase_widgets;
	/// <summary>
	/// Eligible showcase advisors, built once in Awake and reshuffled on every show.
	/// </summary>
	private AdvisorBase[] m_showcase_advisors;

	// Properties
	public Transform WidgetProductAdvisor00
	{
		get
		{
			// Takes the first spin widget in the popup's sorted component list and returns its
			// transform, or null if that entry is null.
			WidgetProductAdvisorGachaSpin widgetProductAdvisorGachaSpin = GameHelper.get_sorted_component_list<WidgetProductAdvisorGachaSpin>(this, false)[0];
			return (!(null != widgetProductAdvisorGachaSpin)) ? null : widgetProductAdvisorGachaSpin.transform;
		}
	}

	public Transform WidgetProductGrid
	{
		get
		{
			// The parent of the first spin widget, used as the product grid.
			return (!(null != this.WidgetProductAdvisor00)) ? null : this.WidgetProductAdvisor00.parent;
		}
	}

	// Methods
	public void on_view_all_click()
	{
		ScreenManager.show<ScreenAdvisorCollection>(new object[]
		{
			UIShowSource.PopupAdvisorGachaButtonCollection
		});
	}

	public void on_view_festival_click()
	{
		PopupManager.show<PopupAdvisorFestival>(new object[]
		{
			UIShowSource.PopupAdvisorGachaButtonFestival
		});
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		LineageType activeLineage = KingdomManager.ActiveLineage;
		// The showcase must be populated before the coroutine starts, because the coroutine only
		// swaps contents into widgets that already show advisors.
		this.populate_showcase();
		base.StartCoroutine(this.showcase_coroutine());
		int num;
		int num2;
		// num and num2 receive the lineage's unlock counts and are shown as a progress label; the
		// same variables are reused below for the festival.
		AdvisorManager.get_num_advisors_unlocked(activeLineage, true, out num, out num2);
		UIHelper.set_progress(this.m_label_advisor_count, num, num2);
		UIHelper.set_value(this.m_label_advisors, StringDefinitions.PHRASE_ADVISORS_TYPE[activeLineage]);
		UIHelper.set_value(this.m_label_title, StringDefinitions.TITLE_ADVISOR_GACHA[activeLineage]);
		UIHelper.set_value(this.m_label_description, StringDefinitions.DESCRIPTIONS_ADVISOR_GACHA[activeLineage]);
		AdvisorManager.get_num_advisors_unlocked(FestivalManager.ActiveFestival, true, out num, out num2);
		UIHelper.set_progress(this.m_label_festival_count, num, num2);
		UIHelper.set_timer(this.m_label_timer_festival, FestivalManager.SecondsRemaining);
		// The festival section is visible only while the festival feature is active.
		NGUITools.SetActive(this.m_display_festival, FestivalManager.FeatureState == FeatureState.Active);
		NGUITools.SetActive(this.m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);
		this.start_timer();
	}

	protected override void fetch_products()
	{
		this.m_products = ProductManager.ProductsAdvisorGachaSpin;
	}

	protected override void fetch_seconds()
	{
		// The timer follows the first product's remaining seconds when products exist.
		if (this.m_products != null && this.m_products.Length > 0)
		{
			this.m_seconds = (this.m_products[0] as ProductAdvisorGachaSpin).SecondsRemaining;
		}
		// If the product timer has run out but the festival is still running, the festival's
		// remaining time is used instead.
		if (this.m_seconds <= 0.0 && FestivalManager.SecondsRemaining > 0.0)
		{
			this.m_seconds = FestivalManager.SecondsRemaining;
		}
		UIHelper.set_timer_color(this.m_label_timer_festival, this.m_seconds < 172800.0);
	}

	protected override void on_timer_changed()
	{
		base.on_timer_changed();
		UIHelper.set_timer(this.m_label_timer_festival, FestivalManager.SecondsRemaining);
	}

	/// <summary>
	/// Keeps advisors of the active lineage that are gacha advisors, either tied to no festival or
	/// tied to the active festival while it runs, at or above the minimum rarity, and with a
	/// non-zero cached weight.
	/// </summary>
	private void fetch_showcase_advisors()
	{
		if (!base.IsShowing)
		{
			this.m_showcase_advisors = new AdvisorBase[0];
		}
		List<AdvisorBase> advisors = AdvisorManager.get_advisors(KingdomManager.ActiveLineage, true);
		List<AdvisorBase> list = new List<AdvisorBase>(advisors.Count);
		for (int i = 0; i < advisors.Count; i++)
		{
			AdvisorBase advisorBase = advisors[i];
			if (advisorBase.IsGacha)
			{
				if (advisorBase.FestivalType == FestivalType.Invalid || (FestivalManager.FeatureState == FeatureState.Active && advisorBase.FestivalType == FestivalManager.ActiveFestival))
				{
					if (advisorBase.Rarity >= this.m_min_showcase_rarity)
					{
						advisorBase.cache_weight();
						if (advisorBase.Weight != 0)
						{
							list.Add(advisorBase);
						}
					}
				}
			}
		}
		this.m_showcase_advisors = list.ToArray();
	}

	private void populate_showcase()
	{
		// Each show gets a random order; widget i gets advisor i, and widgets without a matching
		// advisor are hidden.
		this.m_showcase_advisors.shuffle();
		for (int i = 0; i < this.m_showcase_widgets.Length; i++)
		{
			if (this.m_showcase_advisors.is_index_valid(i))
			{
				this.m_showcase_widgets[i].populate(this.m_showcase_advisors[i]);
			}
			else
			{
				NGUITools.SetActive(this.m_showcase_widgets[i], false);
			}
		}
	}

	/// <summary>
	/// Runs only with advisors present and exactly two widgets. Each cycle plays the hide animation
	/// on one widget, waits a UI refresh, then plays the show animation on the other widget and
	/// loads the next advisor into it. With five advisors, advisor_index starts at 2, so the first
	/// cycle loads advisor 3 into widget 0 and the next loads advisor 4 into widget 1.
	/// </summary>
	private IEnumerator showcase_coroutine()
	{
		if (this.m_showcase_advisors.Length == 0)
		{
			yield break;
		}
		if (2 != this.m_showcase_widgets.Length)
		{
			yield break;
		}
		int advisor_index = this.m_showcase_widgets.Length % this.m_showcase_advisors.Length;
		int widget_index = 0;
		WaitForSeconds wait_for_delay = new WaitForSeconds(this.m_showcase_delay);
		while (true)
		{
			widget_index = (widget_index + 1) % this.m_showcase_widgets.Length;
			advisor_index = (advisor_index + 1) % this.m_showcase_advisors.Length;
			this.m_showcase_widgets[widget_index].play_showcase_animation(false);
			yield return UIManager.WAIT_FOR_UI_REFRESH;
			// The widget that was not just hidden; with two widgets this flips between 0 and 1.
			int other = (0 != widget_index) ? 0 : 1;
			this.m_showcase_widgets[other].play_showcase_animation(true);
			this.m_showcase_widgets[other].populate(this.m_showcase_advisors[advisor_index]);
			yield return wait_for_delay;
		}
	}

	/// <summary>
	/// Showcase data and widget lookup happen once, here, before any on_show_start uses them.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.fetch_showcase_advisors();
		this.m_showcase_widgets = this.m_display_showcase.GetComponentsInChildren<WidgetScrollableAdvisorShowcase>(true);
	}
}
