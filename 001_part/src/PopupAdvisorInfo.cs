/*
 * Popup showing the details of one advisor, which must be passed as a show argument.
 */
using UnityEngine;

public class PopupAdvisorInfo : PopupBase
{
	// Fields (With flags)
	[SerializeField]
	private WidgetScrollableAdvisor m_widget_advisor_info;

	// Properties
	public AdvisorBase Advisor
	{
		get;
		private set;
	}

	// Methods
	public override void show(params object[] args)
	{
		// With no arguments the popup is not shown.
		if (0 < args.Length)
		{
			this.invoke_show(args.get<AdvisorBase>(), args);
		}
		else
		{
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		this.m_widget_advisor_info.populate(this.Advisor);
	}

	private void invoke_show(AdvisorBase advisor, params object[] args)
	{
		// Advisor is stored before base.show so on_show_start can populate the widget from it.
		this.Advisor = advisor;
		base.show(args);
	}
}
