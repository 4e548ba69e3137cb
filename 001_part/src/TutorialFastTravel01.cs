/// <summary>
/// Second fast-travel step. register waits for tutorial dismissals; when the dismissed tutorial is
/// TutorialFastTravel00, it unsubscribes and shows this highlight on the bottom HUD's fast-travel
/// button. While shown, opening PopupFastTravel dismisses it, and on_dismiss_start removes the
/// popup listener that add_listeners attached.
/// </summary>
public class	TutorialFastTravel01 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFastTravel01, TutorialFastTravel02>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		PopupBase.on_popup_show_event -= on_popup_show_listener;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_show_event += on_popup_show_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		// restore_buttons is applied to the button before it is returned as the highlight target.
		UIHelper.restore_buttons(UIManager.HUDBottom.ButtonFastTravelTransform);
		return UIManager.HUDBottom.ButtonFastTravelTransform;
	}

	private void	on_popup_show_listener(PopupBase popup)
	{
		if (popup is PopupFastTravel)
		{
			this.dismiss();
		}
	}

	private static void	on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialFastTravel00)
		{
			TutorialFastTravel01.unsubscribe_and_show();
		}
	}

	/// <summary>
	/// Has no gate of its own, so the show follows directly on TutorialFastTravel00's dismissal.
	/// </summary>
	private static void	unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialFastTravel01>();
	}
}
