/// <summary>
/// Chains the second prestige info step after TutorialPrestigeInfo00: register listens for tutorial
/// dismissals, and the first dismissal of Info00 removes the listener and shows this step.
/// </summary>
public class TutorialPrestigeInfo01 : TutorialBase
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialPrestigeInfo01, TutorialPrestigeInfo02>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialPrestigeInfo00)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialPrestigeInfo01>();
	}
}
