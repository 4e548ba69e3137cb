/*
 * Highlights the claim button of the prestige confirmation popup after TutorialTournament03 is
 * dismissed. The tutorial shows only if that popup is active at the moment of dismissal. Otherwise
 * the handler stays subscribed for another dismissal of 03. Any popup dismissal ends the tutorial,
 * with that handler attached in add_listeners and removed in on_dismiss_start.
 */
using UnityEngine;

public class TutorialTournament04 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTournament04>())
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
		PopupPrestigeConfirmation popupPrestigeConfirmation = PopupManager.get<PopupPrestigeConfirmation>();
		if (popupPrestigeConfirmation == null)
		{
			return null;
		}
		return popupPrestigeConfirmation.ButtonClaimTransform;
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
		if (tutorial is TutorialTournament03)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		if (PopupManager.is_active<PopupPrestigeConfirmation>())
		{
			TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
			TutorialManager.show<TutorialTournament04>();
		}
	}
}
