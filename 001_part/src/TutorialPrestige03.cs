/*
 * Fourth step of the chain. After a TutorialPrestige02 is dismissed, and only while the prestige
 * confirmation popup is active, it highlights that popup's exchange display. A player who has
 * already prestiged on Earth has the whole chain skipped at this point. The class adds no
 * listeners of its own to end the highlight.
 */
using UnityEngine;

public class TutorialPrestige03 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige03, TutorialPrestige04>()) { return; }

        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        PopupPrestigeConfirmation popup_prestige_confirmation = PopupManager.get<PopupPrestigeConfirmation>();
        if (popup_prestige_confirmation == null) { return null; }

        // Points at the exchange display, not a button, so the highlight marks what the player
        // will receive.
        return popup_prestige_confirmation.DisplayExchangeTransform;
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Only a dismissed TutorialPrestige02 triggers the attempt.
        if (tutorial as TutorialPrestige02 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        // If the popup is not active, this returns while still subscribed, so a later dismissal of
        // a TutorialPrestige02 can try again.
        if (!PopupManager.is_active<PopupPrestigeConfirmation>()) { return; }

        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // Same soft-unlock check as in TutorialPrestige00: any earlier Earth prestige skips every
        // step from 00 to 12.
        if (Statistics.get_num_prestiges(LineageType.Earth) > 0)
        {
            // Soft-unlocking feature
            TutorialManager.skip<TutorialPrestige00>();
            TutorialManager.skip<TutorialPrestige01>();
            TutorialManager.skip<TutorialPrestige02>();
            TutorialManager.skip<TutorialPrestige03>();
            TutorialManager.skip<TutorialPrestige04>();
            TutorialManager.skip<TutorialPrestige05>();
            TutorialManager.skip<TutorialPrestige06>();
            TutorialManager.skip<TutorialPrestige07>();
            TutorialManager.skip<TutorialPrestige08>();
            TutorialManager.skip<TutorialPrestige09>();
            TutorialManager.skip<TutorialPrestige10>();
            TutorialManager.skip<TutorialPrestige11>();
            TutorialManager.skip<TutorialPrestige12>();
        }
        else
        {
            TutorialManager.show<TutorialPrestige03>();
        }
    }
}
