/// <summary>
/// Follows TutorialLineage02's dismissal and highlights the advisors display in the bottom HUD. It
/// shows only when the active lineage has exactly NUM_ADVISORS - 1 active advisors, which is 3. It
/// also needs at least NUM_ADVISORS unlocked advisors counted for the Earth lineage. Otherwise the
/// dismiss listener stays subscribed and reacts only to a later TutorialLineage02 dismissal.
/// </summary>
public class TutorialLineage03 : TutorialInteractionHighlight {
	private const int NUM_ADVISORS = 4;

	#region statics

	public static void register() {
		if (TutorialManager.is_complete<TutorialLineage03, TutorialLineage04>()) { return; }
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	#endregion
	
	#region inherited
	
	protected override UnityEngine.Transform fetch_widget_transform(int index) {
		return UIManager.HUDBottom.DisplayAdvisorsTransform;
	}
	
	#endregion

	#region callbacks

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
		if (!(tutorial is TutorialLineage02)) { return; }
		unsubscribe_and_show();
	}
	
	#endregion
	
	private static void unsubscribe_and_show() {
		if (AdvisorManager.get_num_active_advisors(KingdomManager.ActiveLineage) != NUM_ADVISORS - 1) { return; }
		
		AdvisorManager.get_num_advisors_unlocked(
			LineageType.Earth, true, 
			out int num_unlocked_advisors, out int _
		);

		if (num_unlocked_advisors < NUM_ADVISORS) { return; }
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialLineage03>();
	}
}
