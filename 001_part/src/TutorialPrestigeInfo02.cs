/// <summary>
/// Chains the third prestige info step after TutorialPrestigeInfo01, detaching its dismiss listener
/// before showing so the step is requested only once.
/// </summary>
public class TutorialPrestigeInfo02 : TutorialBase
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialPrestigeInfo02>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialPrestigeInfo01)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialPrestigeInfo02>();
	}
}
