/// <summary>
/// Introduces the festival timer toast. Three triggers lead to unsubscribe_and_show: a festival
/// state change, the timer toast finishing its show tweens, and the heartbeat. It shows the
/// tutorial once every gate passes. While shown, the tutorial highlights ToastFestivalTimer and
/// dismisses itself when PopupFestivalState or ScreenFestivalLauncher appears; its dismissal starts
/// TutorialFestival01.
/// </summary>
public class	TutorialFestival00 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFestival00>())
		{
			return;
		}

		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		ToastBase.on_show_tweens_finished_event += on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	/// <summary>
	/// Removes the popup and screen listeners that add_listeners attached, so a later popup or
	/// screen cannot call dismiss on this instance again.
	/// </summary>
	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		PopupBase.on_popup_show_event -= on_popup_show_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_show_event += on_popup_show_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ToastFestivalTimer	toast = UIManager.Toaster.get<ToastFestivalTimer>();
		UIHelper.restore_buttons(toast);
		// The toast is used without a null check; unsubscribe_and_show has already confirmed that
		// ToastFestivalTimer is active before showing.
		return toast.transform;
	}

	private void	on_popup_show_listener(PopupBase popup)
	{
		if (popup is PopupFestivalState)
		{
			this.dismiss();
		}
	}

	private void	on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFestivalLauncher)
		{
			this.dismiss();
		}
	}

	private static void	on_toast_show_tweens_finished_listener(ToastBase toast)
	{
		if (toast is ToastFestivalTimer)
		{
			TutorialFestival00.unsubscribe_and_show();
		}
	}

	private static void	on_festival_state_changed_listener()
	{
		TutorialFestival00.unsubscribe_and_show();
	}

	private static void	on_tutorial_heartbeat_listener()
	{
		TutorialFestival00.unsubscribe_and_show();
	}

	/// <summary>
	/// Every gate that fails returns with all three listeners still attached, and any later trigger
	/// tries again.
	/// </summary>
	private static void	unsubscribe_and_show()
	{
		if (FestivalManager.FeatureState != FeatureState.Active)
		{
			return;
		}

		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (!ScreenManager.is_active<ScreenMap>())
		{
			return;
		}

		if (!UIManager.Toaster.is_active<ToastFestivalTimer>())
		{
			return;
		}

		// Waits while a festival-state popup is pending and has not been viewed for the active
		// festival in the Active state, so this tutorial stays behind that popup.
		if (PopupFestivalState.IsPending && !PopupFestivalState.is_viewed(FestivalManager.ActiveFestival, FeatureState.Active))
		{
			return;
		}

		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
		ToastBase.on_show_tweens_finished_event -= on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		TutorialManager.show<TutorialFestival00>();
	}
}
