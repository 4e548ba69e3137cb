/*
 * Adds a badge for the advisor's active lineage to the base advisor list entry, shown only when
 * that lineage is not Invalid. It also forwards a select click, with this entry, to the advisor
 * selection screen when that screen exists.
 */
using UnityEngine;

public class WidgetScrollableAdvisorSelection : WidgetScrollableAdvisor
{
	[SerializeField] private WidgetLineageDisplay m_widget_lineage_display;

	public override void refresh()
	{
		base.refresh();

		if(Advisor == null || m_widget_lineage_display == null)
		{
			return;
		}

		if(Advisor.ActiveLineage != LineageType.Invalid)
		{
			NGUITools.SetActive(m_widget_lineage_display, true);
			m_widget_lineage_display.show(Advisor.ActiveLineage);
		}
		else
		{
			NGUITools.SetActive(m_widget_lineage_display, false);
		}
	}

	public void on_select_click()
	{
		ScreenAdvisorSelection screen = ScreenManager.get<ScreenAdvisorSelection>();
		if(screen != null)
		{
			screen.on_select_advisor_click(this);
		}
	}
}
