/*
 * Fifth step of the chain. After a TutorialPrestige03 is dismissed, it highlights the claim button
 * inside PopupPrestigeConfirmation. It dismisses itself on the first prestige start, popup show or
 * popup dismissal. TutorialPrestige09 later refuses to run until this step reports complete.
 */
using UnityEngine;

public class TutorialPrestige04 : TutorialInteractionHighlight
{
    public static void register()
    {
        // Unlike steps 00 to 03, registration checks only this tutorial's own completion.
        if (TutorialManager.is_complete<TutorialPrestige04>()) { return; }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // All three instance handlers are removed here, matching the three added in add_listeners,
        // so a later popup or prestige does not call dismiss again.
        PlayerManager.on_player_prestige_start_event -= on_player_prestige_start_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        PopupBase.on_popup_show_event -= on_popup_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        PlayerManager.on_player_prestige_start_event += on_player_prestige_start_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
    }

    /// <summary>
    /// Any of these three events ends the step, whether the player confirms the prestige or simply
    /// closes or replaces the popup.
    /// </summary>
    private void on_player_prestige_start_listener(bool reset) { dismiss(); }

    private void on_popup_dismiss_listener(PopupBase popup) { dismiss(); }

    private void on_popup_show_listener(PopupBase popup) { dismiss(); }

    protected override Transform fetch_widget_transform(int index)
    {
        PopupPrestigeConfirmation popup_prestige_confirmation = PopupManager.get<PopupPrestigeConfirmation>();
        if (popup_prestige_confirmation == null) { return null; }

        return popup_prestige_confirmation.ButtonClaimTransform;
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Only a dismissed TutorialPrestige03 advances to this step.
        if (tutorial as TutorialPrestige03 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        TutorialManager.show<TutorialPrestige04>();
    }
}
