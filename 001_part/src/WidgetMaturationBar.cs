/*
 * Draws the income bar for one purchased franchise building in one of two modes, chosen by
 * IsConstant. Constant franchises show a full bar with a scrolling texture and income per second.
 * Other franchises show income per cycle, a bar that fills as the franchise matures, and a
 * countdown kept current by a coroutine. populate and OnEnable redraw everything. Static building
 * events subscribed in Awake and removed in OnDestroy redraw only when they concern the bound
 * franchise. The palette entry that matches the franchise's active palette type recolours the
 * sprites and the label.
 */
using UnityEngine;
using System;
using System.Collections;

public class WidgetMaturationBar : MonoBehaviour
{
	/// <summary>
	/// Used both as the vertical band in world units for IsOnScreen and as the number of seconds a
	/// cycle must exceed before the timer displays appear.
	/// </summary>
	private const float DISPLAY_TIMER_THRESHOLD = 1f;

	[SerializeField] private UISprite m_background;
	[SerializeField] private UISprite m_background_stroke;
	[SerializeField] private GameObject[] m_displays_timer;
	[SerializeField] private UILabel m_label_income;
	[SerializeField] private UILabel m_label_timer;
	[SerializeField] private UISprite m_progress_bar_income;
	[SerializeField] private UITexture m_progress_bar_constant;
	[SerializeField] private UITexture m_progress_bar_glow;
	[SerializeField] private float m_constant_scroll_speed;
	[SerializeField] private Palette[] m_palettes;

	private BuildingFranchise m_franchise;
	private Coroutine m_timer_coroutine;
	private Transform m_transform;

	/// <summary>
	/// Set true by populate and changed by show_bar; it hides the progress bars while the income
	/// label stays visible.
	/// </summary>
	private bool m_is_bar_visible;

	//properties
	public bool IsOnScreen
	{
		get
		{
			// Update skips its per-frame work unless the widget is active and lies within one unit
			// of y zero; for example, y 0.5 counts and y 1.5 does not.
			return gameObject.activeInHierarchy && m_transform.position.y >= -DISPLAY_TIMER_THRESHOLD && m_transform.position.y <= DISPLAY_TIMER_THRESHOLD;
		}
	}

	//public
	public void populate(BuildingFranchise franchise)
	{
		m_franchise = franchise;
		if(m_franchise == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		m_is_bar_visible = true;

		refresh();
		refresh_palette();
	}

	public void show_bar(bool visible)
	{
		m_is_bar_visible = visible;
		refresh();
	}

	private void refresh()
	{
		// An unpurchased franchise shows no bar at all. Deactivating the widget also stops a
		// running timer coroutine, which is why OnEnable clears the handle.
		if(m_franchise == null || !m_franchise.IsPurchased)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(this, true);
		NGUITools.SetActive(m_progress_bar_income, m_is_bar_visible);
		if(m_franchise.IsConstant)
		{
			NGUITools.SetActive(m_displays_timer, false);
			NGUITools.SetActive(m_progress_bar_constant, m_is_bar_visible);
			// The constant mode never uses the maturation fill, so the bar is pinned full and the
			// countdown coroutine is stopped.
			m_progress_bar_income.fillAmount = 1f;

			if(m_timer_coroutine != null)
			{
				StopCoroutine(m_timer_coroutine);
				m_timer_coroutine = null;
			}

			UIHelper.set_loc(m_label_income, "LABEL_INCOME_PER_SECOND", StringDefinitions.build_string(m_franchise.CurrencySoftType, m_franchise.IncomePerSecond, 0, 2, true));
		}
		else
		{
			NGUITools.SetActive(m_progress_bar_constant, false);
			// Timer displays show only when the cycle or the remaining time is over one second;
			// for example, a 0.5 second cycle with 0.2 seconds left hides them.
			NGUITools.SetActive(m_displays_timer, Math.Max(m_franchise.Maturation, m_franchise.SecondsUntilMature) > DISPLAY_TIMER_THRESHOLD);

			UIHelper.set_value(m_label_income, m_franchise.CurrencySoftType, m_franchise.Income, 0, 2, true);

			// The handle keeps repeated refreshes from starting a second loop, and the loop starts
			// only while the timer label is active in the hierarchy.
			if(m_timer_coroutine == null && m_label_timer != null && m_label_timer.gameObject.activeInHierarchy)
			{
				m_timer_coroutine = StartCoroutine(timer_coroutine());
			}
		}
	}

	private void refresh_palette()
	{
		if(m_franchise == null || m_palettes.Length == 0)
		{
			return;
		}

		// The loop keeps the last entry matching the franchise's active palette; with no match,
		// the colours are left as they are.
		Palette palette = null;
		for(int i = 0; i < m_palettes.Length; ++i)
		{
			if(m_palettes[i].PaletteType == m_franchise.ActivePalette)
			{
				palette = m_palettes[i];
			}
		}

		if(palette == null)
		{
			return;
		}

		if(m_background != null)
		{
			m_background.color = palette.Background;
		}


		if(m_background_stroke != null)
		{
			m_background_stroke.color = palette.BackgroundStroke;
		}

		if(m_background_stroke != null)
		{
			m_background_stroke.color = palette.BackgroundStroke;
		}

		if(m_label_income != null)
		{
			m_label_income.color = m_franchise.IsConstant ? palette.LabelIncomeConstant : palette.LabelIncome;
		}

		if(m_progress_bar_income != null)
		{
			m_progress_bar_income.color = palette.ProgressBar;
		}

		if(m_progress_bar_constant != null)
		{
			m_progress_bar_constant.color = palette.ProgressBarConstant;
		}

		if(m_progress_bar_glow != null)
		{
			m_progress_bar_glow.color = palette.ProgressBarGlow;
		}
	}

	private IEnumerator timer_coroutine()
	{
		while(true)
		{
			UIHelper.set_timer(m_label_timer, m_franchise.SecondsUntilMature);
			yield return UIManager.WAIT_FOR_TIMER;
		}
	}

	//events
	private void on_building_upgraded_listner(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
	{
		if(building == m_franchise)
		{
			refresh();
			refresh_palette();
		}
	}

	private void on_building_rebuild_listener(BuildingBase building)
	{
		if(building == m_franchise)
		{
			refresh();
			refresh_palette();
		}
	}

	private void on_franchise_income_changed_listener(BuildingFranchise building)
	{
		if(building == m_franchise)
		{
			refresh();
		}
	}

	private void on_franchise_maturation_changed_listener(BuildingFranchise building)
	{
		if(building == m_franchise)
		{
			refresh();
		}
	}

	private void on_franchise_palette_changed_listener(BuildingFranchise building, PaletteType palette_previous, PaletteType palette_current)
	{
		if(building == m_franchise)
		{
			refresh_palette();
		}
	}

	//mono
	private void Update()
	{
		if(m_franchise == null || !IsOnScreen)
		{
			return;
		}

		if(!m_franchise.IsConstant)
		{
			// Fill is the elapsed share of the cycle; for example, 3 seconds left of 12 gives 1 -
			// 0.25 = 0.75.
			m_progress_bar_income.fillAmount = 1f - (float)(m_franchise.SecondsUntilMature / m_franchise.Maturation);
		}
		else
		{
			// At zero speed the texture stays still. Otherwise the UV x offset moves by speed
			// times frame time and wraps back into 0 to 1; for example, 0.98 plus 0.05 becomes
			// 0.03.
			if(Mathf.Abs(m_constant_scroll_speed) > float.Epsilon)
			{
				Rect uvRect = m_progress_bar_constant.uvRect;
				uvRect.x += (m_constant_scroll_speed * Time.deltaTime);
				if(uvRect.x < 0f)
				{
					uvRect.x += 1f;
				}
				else if(uvRect.x > 1f)
				{
					uvRect.x -= 1f;
				}

				m_progress_bar_constant.uvRect = uvRect;
			}
		}
	}

	private void OnEnable()
	{
		// Deactivation stops coroutines, so the old handle is cleared here to let refresh start a
		// new timer.
		m_timer_coroutine = null;

		refresh();
		refresh_palette();
	}

	private void Awake()
	{
		m_transform = transform;

		// Subscribed in Awake and removed in OnDestroy, so inactive bars keep listening; each
		// handler ignores other buildings.
		BuildingBase.on_building_rebuild_event += on_building_rebuild_listener;
		BuildingBase.on_building_upgraded_event += on_building_upgraded_listner;
		BuildingFranchise.on_franchise_income_changed_event += on_franchise_income_changed_listener;
		BuildingFranchise.on_franchise_maturation_changed_event += on_franchise_maturation_changed_listener;
		BuildingFranchise.on_franchise_palette_changed_event += on_franchise_palette_changed_listener;
	}

	private void OnDestroy()
	{
		BuildingBase.on_building_rebuild_event -= on_building_rebuild_listener;
		BuildingBase.on_building_upgraded_event -= on_building_upgraded_listner;
		BuildingFranchise.on_franchise_income_changed_event -= on_franchise_income_changed_listener;
		BuildingFranchise.on_franchise_maturation_changed_event -= on_franchise_maturation_changed_listener;
		BuildingFranchise.on_franchise_palette_changed_event -= on_franchise_palette_changed_listener;
	}

	[System.Serializable]
	private class Palette
	{
		[SerializeField] private PaletteType m_palette_type = PaletteType.Invalid;
		[SerializeField] private Color m_background = Color.white;
		[SerializeField] private Color m_background_stroke = Color.white;
		[SerializeField] private Color m_label_income = Color.white;
		[SerializeField] private Color m_label_income_constant = Color.white;
		[SerializeField] private Color m_progress_bar = Color.white;
		[SerializeField] private Color m_progress_bar_constant = Color.white;
		[SerializeField] private Color m_progress_bar_glow = Color.white;

		//properties
		public PaletteType PaletteType
		{
			get
			{
				return m_palette_type;
			}
		}

		public Color Background
		{
			get
			{
				return m_background;
			}
		}

		public Color BackgroundStroke
		{
			get
			{
				return m_background_stroke;
			}
		}

		public Color LabelIncome
		{
			get
			{
				return m_label_income;
			}
		}

		public Color LabelIncomeConstant
		{
			get
			{
				return m_label_income_constant;
			}
		}

		public Color ProgressBar
		{
			get
			{
				return m_progress_bar;
			}
		}

		public Color ProgressBarConstant
		{
			get
			{
				return m_progress_bar_constant;
			}
		}

		public Color ProgressBarGlow
		{
			get
			{
				return m_progress_bar_glow;
			}
		}
	}
}
