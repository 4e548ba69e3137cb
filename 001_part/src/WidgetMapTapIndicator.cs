/*
 * Shows either the standard or the Midas tap display. It is refreshed on populate and whenever the
 * Midas tap upgrade event fires, and that subscription lasts from Awake to OnDestroy.
 */
using UnityEngine;

public class WidgetMapTapIndicator : WidgetMapInfo
{
	[SerializeField] private GameObject m_display_standard_tap = null;
	[SerializeField] private GameObject m_display_midas_tap = null;
	[SerializeField] private UILabel m_label_midas_tap_coefficient = null;

	public override void populate(Transform anchor)
	{
		base.populate(anchor);

		refresh();
	}

	/// <summary>
	/// A Midas tier of 0 or more selects the Midas display and writes the current coefficient into
	/// its label; a negative tier shows the standard display and leaves the label as it was.
	/// </summary>
	private void refresh()
	{
		int current_midas_tier = TapManager.MidasTierCurrent;
		NGUITools.SetActive(m_display_midas_tap, (current_midas_tier >= 0));
		NGUITools.SetActive(m_display_standard_tap, (current_midas_tier < 0));

		if(current_midas_tier >= 0)
		{
			string midas_tap_text = StringDefinitions.double_to_string(TapManager.MidasTapCoefficient);
			UIHelper.set_loc(m_label_midas_tap_coefficient, "LABEL_MIDAS_TAP_COEFFICIENT_SHORT", midas_tap_text);
		}
	}

	private void on_midas_tap_upgraded_listener()
	{
		refresh();
	}

	protected override void Awake()
	{
		base.Awake();

		TapManager.on_midas_tap_upgraded_event += on_midas_tap_upgraded_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		TapManager.on_midas_tap_upgraded_event -= on_midas_tap_upgraded_listener;
	}
}
