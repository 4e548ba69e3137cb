/// <summary>
/// Shows the first prestige info step the first time ScreenPrestige is shown, listening to screen
/// show events from register until the prestige screen is active. Players who have already
/// prestiged on Earth or finished TutorialPrestige00 instead have all three info steps skipped, and
/// the listener is removed in both cases.
/// </summary>
public class TutorialPrestigeInfo00 : TutorialBase
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialPrestigeInfo00, TutorialPrestigeInfo02>()) return;

		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenPrestige)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		if (!ScreenManager.is_active<ScreenPrestige>()) return;

		ScreenBase.on_screen_show_event -= on_screen_show_listener;

		if (Statistics.get_num_prestiges(LineageType.Earth) > 0 || TutorialManager.is_complete<TutorialPrestige00>())
		{
			TutorialManager.skip<TutorialPrestigeInfo00>();
			TutorialManager.skip<TutorialPrestigeInfo01>();
			TutorialManager.skip<TutorialPrestigeInfo02>();
			return;
		}

		TutorialManager.show<TutorialPrestigeInfo00>();
	}
}
