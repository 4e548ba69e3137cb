/*
 * TutorialAdvisorDuplicate02
 * ------------------
 * End of the flow for advisor duplicates so that we set the flags
 */


/// <summary>
/// Last duplicate step. It has no highlight; it exists so that completing it marks the whole flow
/// done, as the is_complete checks in steps 00 and 01 rely on.
/// </summary>
public class TutorialAdvisorDuplicate02 : TutorialBase
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorDuplicate02>())
			return;

		//Listen for the previous tutorial
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	/// <summary>
	/// Shown only after step 01 is dismissed.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show only after duplicate 01 tuto
		if (tutorial is TutorialAdvisorDuplicate01)
			unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		//Remove ourselves from the tutorial dismiss listener
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Show
		TutorialManager.show<TutorialAdvisorDuplicate02>();
	}
}
