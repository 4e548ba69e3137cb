/*
 * TutorialAdvisorPreset02
 * ------------------
 * Explains the flow for advisor presets so that we set the flags
 */


/// <summary>
/// Final preset step. It shows nothing interactive; reaching it marks the flow done, which steps 00
/// and 01 check.
/// </summary>
public class TutorialAdvisorPreset02 : TutorialBase
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorPreset02>())
			return;

		//Listen for the previous tutorial
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	/// <summary>
	/// Shown only after step 01 is dismissed.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show only after preset 01 tuto
		if (tutorial is TutorialAdvisorPreset01)
			unsubscribe_and_show();
	}
	
	private static void unsubscribe_and_show()
	{
		//Remove ourselves from the tutorial dismiss listener
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Show
		TutorialManager.show<TutorialAdvisorPreset02>();
	}
}
