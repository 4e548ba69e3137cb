using UnityEngine;

public class PopupAdvisorAlreadyActive : PopupBase
{		
	public AdvisorBase Advisor				{ get; private set; }

	[SerializeField] private UILabel m_label_description;
	[SerializeField] private UILabel m_label_title;
	[SerializeField] private UILabel m_label_view_lineage;
	[SerializeField] private WidgetScrollableAdvisor m_widget_advisor;
	
	public override void show(params object[] args)		
	{
		// The arguments are passed to invoke_show only when at least one was given; the advisor is
		// pulled from them, and invoke_show can still refuse to show.
		if (args.Length > 0)
			invoke_show(GameHelperTycoon.get<AdvisorBase>(args), args);
	}
		
	public void on_view_lineage_click()				
	{		
		// The popup closes before the selection screen opens on the lineage the advisor is already
		// equipped on.
		dismiss();
		ScreenManager.show<ScreenAdvisorSelection>(Advisor.ActiveLineage, 0);
	}
		
	protected override void on_show_start()			
	{
		base.on_show_start();	
		m_widget_advisor.populate(Advisor);
		
		// The description names the advisor, its current lineage and the kingdom's active lineage.
		UIHelper.set_loc(m_label_description,
			"DESCRIPTION_EQUIPPED_ON_LINEAGE",
			Advisor.DisplayName,
			StringDefinitions.DISPLAY_NAMES_LINEAGE[Advisor.ActiveLineage],
			StringDefinitions.DISPLAY_NAMES_LINEAGE[KingdomManager.ActiveLineage]);
		
		UIHelper.set_value(m_label_title, StringDefinitions.TITLE_EQUIPPED_ON_LINEAGE[Advisor.ActiveLineage]);
		UIHelper.set_value(m_label_view_lineage, StringDefinitions.LABEL_VIEW_ADVISORS[Advisor.ActiveLineage]);
	}
		
	private void invoke_show(AdvisorBase advisor, params object[] args)		
	{
		// A null advisor or one without a valid lineage stops the show here, so base.show is never
		// called and Advisor keeps its previous value.
		if (advisor == null || advisor.ActiveLineage == LineageType.Invalid)
			return;
				
		Advisor = advisor;

		base.show(args);
	}
}
