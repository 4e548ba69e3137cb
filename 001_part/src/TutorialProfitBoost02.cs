/*
 * Highlights the activate button on PopupProfitBoost and ends once a profit boost is activated. It
 * follows TutorialProfitBoost01, or follows TutorialProfitBoost00 directly when video activation
 * is enabled, the case in which TutorialProfitBoost01 marks itself skipped.
 */
using UnityEngine;

public class TutorialProfitBoost02 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialProfitBoost02>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var popup = PopupManager.get<PopupProfitBoost>();
		// With no popup there is no target, and null is returned.
		if (popup == null) return null;

		var button = popup.ButtonActivateTransform;
		UIHelper.restore_buttons(button);

		return button;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
	}

	private void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
	{
		dismiss();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialProfitBoost01)
		{
			unsubscribe_and_show();
		}

		// A dismissed tutorial matches at most one of the two types, so unsubscribe_and_show runs
		// at most once per event.
		if (ABVariables.PROFIT_BOOST_IS_VIDEO_ENABLED.Value &&
			tutorial is TutorialProfitBoost00)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		// Players who already activated a boost get this step skipped rather than shown.
		if (Statistics.get_num_profit_boost() > 0)
		{
			TutorialManager.skip<TutorialProfitBoost02>();
			return;
		}

		TutorialManager.show<TutorialProfitBoost02>();
	}
}
