/*
 * Highlights the confirm button of the tournament prestige popup after TutorialTournament02 is
 * dismissed. The tutorial shows only if that popup is active at the moment of dismissal. Otherwise
 * the handler stays subscribed and waits for another dismissal of 02. Any popup dismissal ends the
 * tutorial, with that handler attached in add_listeners and removed in on_dismiss_start.
 */
using UnityEngine;

public class TutorialTournament03 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTournament03>())
		{
			TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
	}

	protected override Transform fetch_widget_transform(int index)
	{
		PopupTournamentPrestige popupTournamentPrestige = PopupManager.get<PopupTournamentPrestige>();
		if (popupTournamentPrestige == null)
		{
			return null;
		}
		return popupTournamentPrestige.ButtonConfirmTransform;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		dismiss();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialTournament02)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		if (PopupManager.is_active<PopupTournamentPrestige>())
		{
			TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
			TutorialManager.show<TutorialTournament03>();
		}
	}
}
