/// <summary>
/// Points at the first sub-objective of the first active objective row on ScreenFestivalObjectives
/// so that its reward gets claimed. It starts when that screen shows or when TutorialFestival04 is
/// dismissed, and it dismisses on any reward claim. The gate looks at FestivalManager's first
/// objective and its first sub-objective: a null or already claimed one calls skip, an unready one
/// waits, and a ready one shows the tutorial.
/// </summary>
public class	TutorialFestival05 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFestival05>())
		{
			return;
		}

		ScreenBase.on_screen_show_event += on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		RewardBase.on_reward_claim_event -= on_reward_claim_listener;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ScreenFestivalObjectives	screen = ScreenManager.get<ScreenFestivalObjectives>();

		if (screen == null)
		{
			return null;
		}

		WidgetScrollableFestivalObjective	wsfo = screen.get_sorted_component_list<WidgetScrollableFestivalObjective>(include_inactive: false).first();

		if (wsfo == null)
		{
			return null;
		}

		// Goes one level deeper than TutorialFestival03 and targets a sub-objective row inside the
		// first objective row; a null at either level returns no target.
		WidgetFestivalSubObjective	wfso = wsfo.get_sorted_component_list<WidgetFestivalSubObjective>(include_inactive: false).first();

		if (wfso == null)
		{
			return null;
		}

		return wfso.transform;
	}

	private void	on_popup_show_listener(PopupBase popup)
	{
		this.dismiss();
	}

	/// <summary>
	/// Any claimed reward, of any kind, ends the tutorial.
	/// </summary>
	private void	on_reward_claim_listener(RewardBase reward)
	{
		this.dismiss();
	}

	private static void	on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFestivalObjectives)
		{
			TutorialFestival05.unsubscribe_and_show();
		}
	}

	private static void	on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialFestival04)
		{
			TutorialFestival05.unsubscribe_and_show();
		}
	}

	private static void	unsubscribe_and_show()
	{
		// With no unclaimed rewards it returns and stays subscribed.
		if (FestivalManager.NumUnclaimedRewards == 0)
		{
			return;
		}

		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		FestivalObjective[]	objectives = FestivalManager.get_objectives();

		// These guards cover null and empty arrays at both levels, so the [0] indexing below
		// cannot go out of range.
		if (objectives.is_null_empty() || objectives[0].SubObjectives.is_null_empty())
		{
			return;
		}

		FestivalObjective.SubObjective	sub_objective = objectives[0].SubObjectives[0];

		// A null or already claimed first sub-objective leads to skip instead of show, and the
		// method returns without reaching the unsubscribe lines.
		if (sub_objective == null || sub_objective.IsClaimed)
		{
			TutorialManager.skip<TutorialFestival05>();
			return;
		}

		// The reward exists but is not ready yet, so the method waits for the next screen show or
		// dismissal.
		if (!sub_objective.IsRewardReady)
		{
			return;
		}

		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialFestival05>();
	}
}
