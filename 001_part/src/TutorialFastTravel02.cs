/// <summary>
/// Third fast-travel step, shown as soon as TutorialFastTravel01 is dismissed. It highlights the
/// fast-travel popup's TransformWidgetKingdomLast, and dismissing any PopupFastTravel ends it.
/// add_listeners and on_dismiss_start add and remove that popup-dismiss subscription as a pair.
/// </summary>
public class	TutorialFastTravel02 : TutorialInteractionHighlight
{
	public static void	register()
	{
		// Checks only its own completion, so it still registers when the earlier steps are
		// complete but this one is not.
		if (TutorialManager.is_complete<TutorialFastTravel02>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		PopupFastTravel	popup = PopupManager.get<PopupFastTravel>();

		if (popup == null)
		{
			// With no PopupFastTravel open there is no target, and null is returned.
			return null;
		}

		return popup.TransformWidgetKingdomLast;
	}

	private void	on_popup_dismiss_listener(PopupBase popup)
	{
		if (popup is PopupFastTravel)
		{
			this.dismiss();
		}
	}

	private static void	on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialFastTravel01)
		{
			TutorialFastTravel02.unsubscribe_and_show();
		}
	}

	private static void	unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialFastTravel02>();
	}
}
