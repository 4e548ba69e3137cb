/*
 * Highlights the first advisor product in PopupAdvisorGacha after TutorialRewardCrates04 is
 * dismissed. A spin-again event from ScreenAdvisorGachaSpin dismisses the step, while any popup
 * dismissal tombstones it. Both handlers are attached in add_listeners and detached in
 * on_dismiss_start before the base call.
 */
using UnityEngine;

public class TutorialRewardCrates05 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates05>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void on_dismiss_start()
	{
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		ScreenAdvisorGachaSpin.on_show_spin_again_event -= on_show_spin_again_listener;
		base.on_dismiss_start();
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var screen = PopupManager.get<PopupAdvisorGacha>();
		if (screen == null) return null;

		return screen.WidgetProductAdvisor00;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		ScreenAdvisorGachaSpin.on_show_spin_again_event += on_show_spin_again_listener;
	}

	private void on_show_spin_again_listener()
	{
		dismiss();
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		// Reacts to every popup dismissal, not only the gacha popup's.
		tombstone();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates04)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialRewardCrates05>();
	}
}
